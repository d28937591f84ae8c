/*
 * Declares an empty CommonLib class with no fields or methods.
 */
using UnityEngine;

namespace CommonLib
{
    public class ImageDownloader
    {

    }
}

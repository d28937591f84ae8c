// Stand-in for Unity's UnityEngine.XR: there is no XR device; the project only names the namespace.
namespace UnityEngine.XR
{
    public static class XRSettings
    {
    }
}

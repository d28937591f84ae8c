/*
 * Exposes the shared Board instance cast to the CoachingBoard subtype.
 */
using UnityEngine;

public class CoachingBoard : Board
{
    public new static CoachingBoard Instance
    {
        get
        {
            return (CoachingBoard)Board.instance;
        }
    } 
}

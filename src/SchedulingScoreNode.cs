/*
 * Two plain data holders with public fields and empty constructors: one pairs a SongScore with
 * timing values, the other a GSongScore.
 */
using UnityEngine;

public class SchedulingScoreNode
{
    public SongScore score = null;
    public int stt = 0;
    public bool main;
    public float baseBeat = 0;
    public float period = 0;

    public SchedulingScoreNode()
    {
    }

}

public class SchedulingGScoreNode
{
    public GSongScore score = null;
    public float baseBeat = 0;
    public float period = 0;
    public bool lastTile = false;

    public SchedulingGScoreNode()
    {
    }
}

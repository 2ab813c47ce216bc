/*
 * Groups the enums shared across the game: directions, visual effects, text alignment, pose and
 * player states, and spawn and spring kinds.
 */
namespace DrasaZo
{
    public enum Direction
    {
        Left,
        Right
    }

    public enum EffectType
    {
        Smoke,
        Star,
        SmallStar,
        SingleStar,
        SingleSpark,
        Spark,
        SingleHitSpark
    }

    public enum Justification
    {
        Centre,
        Left,
        Right
    }

    public enum PlayerPose
    {
        Stand,
        Punch,
        Fall,
        FallPunch,
        charge
    }

    public enum PlayerState
    {
        Standing,
        Punching,
        Falling,
        Laying
    }

    public enum SpawnType
    {
        Basic,
        Player,
        Invisible
    }

    public enum SpringType
    {
        Anchor,
        Free
    }
}

/*
 * Groups the enums shared across the game: bot outcomes, control kinds, directions, visual
 * effects, enemy kinds, text alignment, pivot, pose and player states, spawn and spring kinds, and
 * update levels.
 */
namespace DrasaZo
{
    public enum BotMode
    {
        Falling,
        Win,
        Lose
    }

    /// <summary>
    /// Stored for each player in PlayerPosition.control.
    /// </summary>
    public enum ControlType
    {
        Keys,
        Xbox,
        Other
    }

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

    public enum EnemyType
    {
        Buster,
        Mover,
        Seeker,
        Shooter,
        SeekerPlus,
        Turret,
        Tank,
        PowerUpHolder
    }

    public enum Justification
    {
        Centre,
        Left,
        Right
    }

    public enum PivotState
    {
        RotateLeft,
        FreeReft,
        RotateRight,
        FreeRight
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

    /// <summary>
    /// BulletObject sets bullet in its constructor.
    /// </summary>
    public enum UpdateLevel
    {
        standard,
        bullet,
        simple,
        nocollision,
        physics
    }
}

/*
 * Per-robot tuning values. Each field is paired with MIN/MAX constants, and Unity's Range
 * attribute uses them only to clamp the inspector slider, so values set from code are not limited.
 * Robot reads HEALTH, MOVE_SPEED, ACCURACY and SHOT_DAMAGE, and RobotAI reads VISION.
 */
using UnityEngine;

[System.Serializable]
public class RobotSettings
{
    public const float MIN_HEALTH = 200f;
    public const float MAX_HEALTH = 450f;
    [Range(MIN_HEALTH, MAX_HEALTH)] public float HEALTH;
    public const float MIN_MOVE_SPEED = 1500f;
    public const float MAX_MOVE_SPEED = 1800f;
    /// <summary>
    /// Multiplied by fixedDeltaTime and the percent argument in Robot.Move.
    /// </summary>
    [Range(MIN_MOVE_SPEED, MAX_MOVE_SPEED)] public float MOVE_SPEED;
    public const float MIN_ACCURACY = 0.1f;
    public const float MAX_ACCURACY = 2f;
    /// <summary>
    /// Aim jitter is up to 1/ACCURACY degrees, so 0.1 gives ±10° and 2 gives ±0.5°.
    /// </summary>
    [Range(MIN_ACCURACY, MAX_ACCURACY)] public float ACCURACY;
    public const float MIN_FREQUENCY = 0.1f;
    public const float MAX_FREQUENCY = 2f;
    [Range(MIN_FREQUENCY, MAX_FREQUENCY)] public float FREQUENCY;
    public const float MIN_RANGE = 5f;
    public const float MAX_RANGE = 20f;
    [Range(MIN_RANGE, MAX_RANGE)] public float RANGE;
    public const float MIN_SHOT_DAMAGE = 20f;
    public const float MAX_SHOT_DAMAGE = 40f;
    [Range(MIN_SHOT_DAMAGE, MAX_SHOT_DAMAGE)] public float SHOT_DAMAGE;
    public const float MIN_COURAGE = 0.2f;
    public const float MAX_COURAGE = 1f;
    [Range(MIN_COURAGE, MAX_COURAGE)] public float COURAGE;
    public const float MIN_CURIOSITY = 0f;
    public const float MAX_CURIOSITY = 1f;
    [Range(MIN_CURIOSITY, MAX_CURIOSITY)] public float CURIOSITY;
    public const float MIN_VISION = 10f;
    public const float MAX_VISION = 30f;
    /// <summary>
    /// Becomes the radius of RobotAI's trigger circle.
    /// </summary>
    [Range(MIN_VISION, MAX_VISION)] public float VISION;
    public const float MIN_REPAIR_SPEED = 25f;
    public const float MAX_REPAIR_SPEED = 60f;
    [Range(MIN_REPAIR_SPEED, MAX_REPAIR_SPEED)] public float REPAIR_SPEED;
    public float TROLLEY_OFFSET = 1f;
}

/// <summary>How the camera target leads a player (MovableCameraTarget): towards where they aim, or where they move.</summary>
public enum CameraTargetMoveType
{
    Aim,
    Movement,
}

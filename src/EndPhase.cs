/*
 * Runs the closing stage of the bullet camera. InitPhase resets the curves, mirrors the camera yaw
 * when ReverseCam is set, and places the bullet model EndTriggerDistance short of its target. Each
 * ExecuteFrame then drives the bullet speed multiplier, eases the slow-motion camera first to a
 * middle pose and then to a final pose, and ramps game time back up once the bullet has covered
 * the full distance. It returns false once the final camera move is done.
 */
using UnityEngine;

[System.Serializable]
public class EndPhase : GoldenBulletPhase
{
    [Tooltip("Threshold triggering the end sequence (bullet speed changing, camera moving out then rotating)")]
    public float EndTriggerDistance;

    [Tooltip("Bullet Movement Amplifier - after crossing the threshold, based on time")]
    public AccelerationCurve BulletVelocityMultiplier;

    [Tooltip("Position of the intermediary camera between follow and final")]
    public Vector3 MidCamera_LocalPosition;
    public Vector3 MidCamera_LocalRotation;
    private Quaternion m_MidCamera_Rotation;

    [Tooltip("Camera Object Transition Speed - based on time")]
    public AccelerationCurve MidCameraTransition;

    [Tooltip("Position of the camera while looking at the dead body")]
    public Vector3 FinalCamera_LocalPosition;
    public Vector3 FinalCamera_LocalRotation;
    private Quaternion m_FinalCamera_Rotation;

    [Tooltip("Final Camera Object Transition Speed - after crossing the threshold, based on time")]
    public AccelerationCurve FinalCameraTransition;

    [Tooltip("Speed at which the game resume playing once the bullet reach destination")]
    public AccelerationCurve GameSpeedUpResume;

    int m_CameraIndex;

    public override void InitPhase()
    {
        base.InitPhase();

        m_CameraIndex = 0;

        BulletVelocityMultiplier.Reset(0f);
        MidCameraTransition.Reset(0f);
        FinalCameraTransition.Reset(0f);
        GameSpeedUpResume.Reset(0f);

        float mirrorCamFactor = 1f;
        if (GoldenBullet.Instance.ReverseCam)
        {
            mirrorCamFactor = -1f;
        }
        // Only the yaw is negated: with ReverseCam, a rotation of (10, 30, 0) becomes (10, -30,
        // 0), matching the x mirroring of positions in ExecuteFrame.
        m_FinalCamera_Rotation = Quaternion.Euler(new Vector3(FinalCamera_LocalRotation.x, FinalCamera_LocalRotation.y * mirrorCamFactor, FinalCamera_LocalRotation.z));
        m_MidCamera_Rotation = Quaternion.Euler(new Vector3(MidCamera_LocalRotation.x, MidCamera_LocalRotation.y * mirrorCamFactor, MidCamera_LocalRotation.z));

        var bullet = GoldenBullet.Instance.MainBullet();

        // Steps back from the target along the flight line: From (0,0,0), To (0,0,100) and
        // EndTriggerDistance 10 place the model at (0,0,90).
        Vector3 targetPosition = bullet.To - (bullet.To - bullet.From).normalized * EndTriggerDistance;
        bullet.BulletModel.transform.position = targetPosition;

        GoldenBullet.Instance.CurrentBulletVelocityMultiplier = 0f;
    }

    public override bool ExecuteFrame()
    {
        GoldenBullet.Instance.CurrentBulletVelocityMultiplier = BulletVelocityMultiplier.SpendTime(Time.deltaTime);

        Quaternion rotation;
        Vector3 position;
        bool transitionComplete = false;

        if (m_CameraIndex == 0)
        {
            Vector3 factoredPosition = MidCamera_LocalPosition;
            if (GoldenBullet.Instance.ReverseCam)
            {
                factoredPosition.x = factoredPosition.x * -1f;
            }

            float pct = MidCameraTransition.SpendTime(Time.deltaTime);

            // Lerping from the camera's current pose rather than a fixed start moves each frame a
            // fraction of the remaining gap, so the camera converges on the target as pct grows.
            rotation = Quaternion.Lerp(GoldenBullet.Instance.SlowMoCamera.transform.localRotation, m_MidCamera_Rotation, pct);
            position = Vector3.Lerp(GoldenBullet.Instance.SlowMoCamera.transform.localPosition, factoredPosition, pct);
            // A curve with no keys, or one that has stopped running, moves on to the final camera
            // stage on the next frame.
            if (MidCameraTransition.Values.Count == 0 || !MidCameraTransition.IsRunning())
            {
                m_CameraIndex++;
            }
        }
        else
        {
            Vector3 factoredPosition = FinalCamera_LocalPosition;
            if (GoldenBullet.Instance.ReverseCam)
            {
                factoredPosition.x = factoredPosition.x * -1f;
            }

            float pct = FinalCameraTransition.SpendTime(Time.deltaTime);

            rotation = Quaternion.Lerp(GoldenBullet.Instance.SlowMoCamera.transform.localRotation, m_FinalCamera_Rotation, pct);
            position = Vector3.Lerp(GoldenBullet.Instance.SlowMoCamera.transform.localPosition, factoredPosition, pct);
            transitionComplete = FinalCameraTransition.Values.Count == 0 || !FinalCameraTransition.IsRunning();
        }

        GoldenBullet.Instance.SlowMoCamera.transform.localRotation = rotation;
        GoldenBullet.Instance.SlowMoCamera.transform.localPosition = position;

        // Game speed resumes only once the bullet reaches its full distance, and never in
        // DebugRepeat; the time scale starts from 0.1 and rises with the curve's output.
        if (!GoldenBullet.Instance.DebugRepeat && GoldenBullet.Instance.BulletDistance() >= GoldenBullet.Instance.FullDistance())
        {
            float speedUp = GameSpeedUpResume.SpendTime(Time.deltaTime);
            ScriptManager.Instance.GameSpeed = 1f;
            Time.timeScale = 0.1f + speedUp;
        }

        base.ExecuteFrame();

        return !transitionComplete;
    }
}

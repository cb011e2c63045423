/*
 * Keeps the slow-motion camera trailing the bullet. Each frame it eases the camera toward a fixed
 * local pose and advances the field of view along a curve driven by distance rather than time. It
 * reports true until the bullet comes within the end phase's trigger distance of its target.
 */
using UnityEngine;

[System.Serializable]
public class FollowPhase : GoldenBulletPhase
{
    [Tooltip("Position of the camera when trailing the bullet")]
    public Vector3 FollowCamera_LocalPosition;
    public Vector3 FollowCamera_LocalRotation;

    [Tooltip("Camera Object Transition Speed - based on time")]
    public AccelerationCurve FollowCameraTransition;
    float m_FollowCameraTransitionPct;
    Quaternion m_FollowCameraRotation;

    [Tooltip("FOV change Speed - based on distance %")]
    public AccelerationCurve FOVTransitionOverDistance;

    float FinalPhaseTriggerDistance;

    public override void InitPhase()
    {
        base.InitPhase();

        // The trigger is cached here, so a change to the end phase's trigger after InitPhase is
        // not seen by the return test.
        FinalPhaseTriggerDistance = GoldenBullet.Instance.End.EndTriggerDistance;
        m_FollowCameraTransitionPct = 0f;
        m_FollowCameraRotation = Quaternion.Euler(FollowCamera_LocalRotation);

        FollowCameraTransition.Reset(0f);
        FOVTransitionOverDistance.Reset(GoldenBullet.Instance.CurrentFOV);
    }

    public override bool ExecuteFrame()
    {
        base.ExecuteFrame();
        var deltaDistance = GoldenBullet.Instance.BulletDistance() - GoldenBullet.Instance.PreviousBulletDistance();
        // This is the fraction of the follow stretch covered this frame, used as the curve's time
        // step: a full distance of 110, a trigger of 10 and a 5-unit move give 0.05.
        var distancePct = deltaDistance / (GoldenBullet.Instance.FullDistance() - GoldenBullet.Instance.End.EndTriggerDistance);
        
        GoldenBullet.Instance.CurrentFOV = FOVTransitionOverDistance.SpendTime(distancePct);
        GoldenBullet.Instance.SlowMoCamera.fieldOfView = GoldenBullet.Instance.CurrentFOV;

        m_FollowCameraTransitionPct = FollowCameraTransition.SpendTime(Time.deltaTime);

        Quaternion rotation = Quaternion.Lerp(GoldenBullet.Instance.SlowMoCamera.transform.localRotation, m_FollowCameraRotation, m_FollowCameraTransitionPct);
        Vector3 position = Vector3.Lerp(GoldenBullet.Instance.SlowMoCamera.transform.localPosition, FollowCamera_LocalPosition, m_FollowCameraTransitionPct);

        GoldenBullet.Instance.SlowMoCamera.transform.localRotation = rotation;
        GoldenBullet.Instance.SlowMoCamera.transform.localPosition = position;

        // With a full distance of 110 and a trigger of 10, the phase continues while the distance
        // is below 100.
        return GoldenBullet.Instance.BulletDistance() < GoldenBullet.Instance.FullDistance() - FinalPhaseTriggerDistance;
    }
}

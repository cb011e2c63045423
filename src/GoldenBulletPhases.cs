/*
 * Phases that GoldenBullet.Update runs one at a time during the golden bullet sequence. The base
 * phase writes the value from its BulletVelocity curve into GoldenBullet.CurrentBulletVelocity
 * every frame and never finishes on its own, and its InitPhase resets that curve from the velocity
 * the previous phase left. IntroPhase also animates the slow-motion camera's field of view. It
 * moves the camera from its initial local pose to a mid pose and then to the follow pose, and
 * reports completion once the second transition stops.
 */
using System;
using UnityEngine;

//ScriptableObject
[Serializable]
public class GoldenBulletPhase : ScriptableObject
{
    [Tooltip("Bullet Movement - based on time")]
    public AccelerationCurve BulletVelocity;
    public BulletEventsManager bulletEvents;

    public virtual bool ExecuteFrame()
    {
        GoldenBullet.Instance.CurrentBulletVelocity = BulletVelocity.SpendTime(Time.deltaTime);
        // Returning true keeps the phase running; a phase can end only through a subclass that
        // returns false.
        return true;
    }

    public virtual void InitPhase()
    {
        // Starting from the current velocity lets speed carry over when one phase hands over to
        // the next.
        BulletVelocity.Reset(GoldenBullet.Instance.CurrentBulletVelocity);
    }
}

[Serializable]
public class IntroPhase : GoldenBulletPhase
{
    [Tooltip("Position of the camera at the beginning of the sequence")]
    public Vector3 InitialCamera_LocalPosition;
    public Vector3 InitialCamera_LocalRotation;

    [Tooltip("Position of the intermediary camera between initial and follow")]
    public Vector3 MidCamera_LocalPosition;
    public Vector3 MidCamera_LocalRotation;

    [Tooltip("Camera Object Transition Speed - based on time")]
    public AccelerationCurve MidCameraTransition;
    [Tooltip("Camera Object Transition Speed - based on time")]
    public AccelerationCurve FollowCameraTransition;
    [Tooltip("Blend in value to switch between mid camera and follow camera")]
    public float FollowCameraBlendIn;

    [Tooltip("FOV change Speed - based ontime")]
    public AccelerationCurve FOVTransitionOverTime;

    private Vector3 m_FollowCamera_LocalPosition;
    private Vector3 m_FollowCamera_LocalRotation;
    private Quaternion m_MidCameraRotation;
    private Quaternion m_FollowCameraRotation;

    /// <summary>
    /// 0 while blending toward the mid camera; any other value while blending toward the follow
    /// camera.
    /// </summary>
    private int m_CameraIndex;
    private float m_CameraTransitionPct;
    private float m_FollowCameraTransitionPct;

    public override void InitPhase()
    {
        base.InitPhase();
        // The second Reset replaces the carried-over velocity with 0, so the intro's velocity
        // curve starts from 0.
        BulletVelocity.Reset(0);

        // The follow pose comes from the Follow phase, which Activate selects before this runs.
        m_FollowCamera_LocalPosition = GoldenBullet.Instance.Follow.FollowCamera_LocalPosition;
        m_FollowCamera_LocalRotation = GoldenBullet.Instance.Follow.FollowCamera_LocalRotation;

        GoldenBullet.Instance.SlowMoCamera.transform.localPosition = InitialCamera_LocalPosition;
        GoldenBullet.Instance.SlowMoCamera.transform.localRotation = Quaternion.Euler(InitialCamera_LocalRotation);

        m_MidCameraRotation = Quaternion.Euler(MidCamera_LocalRotation);
        m_FollowCameraRotation = Quaternion.Euler(m_FollowCamera_LocalRotation);

        MidCameraTransition.Reset(0);
        FollowCameraTransition.Reset(FollowCameraBlendIn);

        FOVTransitionOverTime.Reset(GoldenBullet.Instance.InitialFOV);

        m_CameraIndex = 0;
        m_CameraTransitionPct = 0;
        m_FollowCameraTransitionPct = 0;
    }

	public override bool ExecuteFrame() 
    {
        GoldenBullet.Instance.CurrentFOV = FOVTransitionOverTime.SpendTime(Time.deltaTime);
        GoldenBullet.Instance.SlowMoCamera.fieldOfView = GoldenBullet.Instance.CurrentFOV;
        
        Quaternion rot;
        Vector3 pos;
        bool isFinished = false;
        if (m_CameraIndex == 0)
        {
            m_CameraTransitionPct = MidCameraTransition.SpendTime(Time.deltaTime);
            // Each frame lerps from the camera's current pose rather than the initial one, so the
            // gap shrinks geometrically. A fraction of 0.5 on three frames in a row leaves 1/8 of
            // the distance, and a fraction of 1 snaps straight to the target.
            rot = Quaternion.Lerp(GoldenBullet.Instance.SlowMoCamera.transform.localRotation
                , m_MidCameraRotation, m_CameraTransitionPct);
            pos = Vector3.Lerp(GoldenBullet.Instance.SlowMoCamera.transform.localPosition, 
                MidCamera_LocalPosition, m_CameraTransitionPct);

            // A curve with no values counts as done, so the follow stage starts on the next frame.
            if (MidCameraTransition.Values.Count == 0 || !MidCameraTransition.IsRunning())
            {
                m_CameraIndex++;
            }
        }
        else
        {
            m_FollowCameraTransitionPct = FollowCameraTransition.SpendTime(Time.deltaTime);
            rot = Quaternion.Lerp(GoldenBullet.Instance.SlowMoCamera.transform.localRotation
                , m_FollowCameraRotation, m_FollowCameraTransitionPct);
            pos = Vector3.Lerp(GoldenBullet.Instance.SlowMoCamera.transform.localPosition, 
                m_FollowCamera_LocalPosition, m_FollowCameraTransitionPct);

            isFinished = FollowCameraTransition.Values.Count == 0 || !FollowCameraTransition.IsRunning();
        }
        GoldenBullet.Instance.SlowMoCamera.transform.localRotation = rot;
        GoldenBullet.Instance.SlowMoCamera.transform.localPosition = pos;

        // Bullet velocity keeps updating during the intro. The base result is ignored, and the
        // phase reports its end on the same frame the follow transition is found stopped.
        base.ExecuteFrame();
        return !isFinished;
	}
}

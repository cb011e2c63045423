/*
 * Squad member that carries the player's camera. When activated it hides its body meshes and its
 * head and upper-body skinned meshes, and AttachCamera hands its CameraClamping to the sniper
 * camera. Each Tick moves the sniper to the head bone and passes the clamping transform's
 * frame-to-frame rotation to the sniper. When CenterCameraSpeed is set, Tick also eases the aim
 * toward the head's up vector. While the golden bullet is active or the sniper is dead, Tick only
 * hides all skinned meshes. Hits lower the health of the InteractiveObject on the same GameObject
 * and skip the base hit handling.
 */
using UnityEngine;

public class PlayerSquaddie : Squaddie
{

    [HideInInspector] public Transform HeadTransformObject;
    public string HeadTransform;
    /// <summary>
    /// Zero turns off aim centering in Tick.
    /// </summary>
    [HideInInspector] public float CenterCameraSpeed;

    private CameraClamping m_Clamping;
    /// <summary>
    /// Clamping rotation at the last Tick, used as the baseline for the per-frame delta.
    /// </summary>
    private Vector3 m_PreviousCameraRotation;


    private void HideDummy()
    {
        SkinnedMeshRenderer[] skinnedndering = GetComponentsInChildren<SkinnedMeshRenderer>(true);
        foreach (SkinnedMeshRenderer renderer in skinnedndering)
        {
            renderer.enabled = false;
        }
    }

    public override void ActivateInstance()
    {
        m_Clamping = GetComponent<CameraClamping>();
        
        base.ActivateInstance();

        // May not resolve here; Tick retries the lookup while it is null.
        HeadTransformObject = Utils.RecursiveFind(this.gameObject.transform, HeadTransform);

        // make sure main model is off
        MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>(true);
        foreach (MeshRenderer renderer in renderers)
        {
            renderer.enabled = false;
        }

        // for upper torso, turn off animation
        SkinnedMeshRenderer[] skinnedRenderers = GetComponentsInChildren<SkinnedMeshRenderer>(true);
        for (int n = 0; n < skinnedRenderers.Length; n++)
        {
            // Matching uses a substring of the renderer's object name, so any mesh whose name
            // contains Upper or Head is hidden.
            if (skinnedRenderers[n].name.Contains("Upper") || skinnedRenderers[n].name.Contains("Head"))
            {
                skinnedRenderers[n].enabled = false;       
            }
        }

        if (m_Clamping != null)
        {
            m_Clamping.Active = false; // just in case
            // Seeds the baseline rotation used by Tick.
            m_PreviousCameraRotation = m_Clamping.transform.eulerAngles;
        }
    }

    /// <summary>
    /// Makes the sniper camera follow this squaddie. With snapCamera, the sniper is also moved and
    /// rotated onto the clamping transform at once.
    /// </summary>
    public void AttachCamera(bool snapCamera = true)
    {
        if (m_Clamping != null)
        {
            Sniper.Instance.SetClamping(m_Clamping);
            m_Clamping.Active = true;

            if (snapCamera)
            {
                Sniper.Instance.gameObject.transform.position = m_Clamping.transform.position;
                Sniper.Instance.gameObject.transform.rotation = m_Clamping.transform.rotation;
                Sniper.Instance.SnapToCamera();
            }

            m_PreviousCameraRotation = m_Clamping.transform.eulerAngles;
        }

        Collider[] colliders = GetComponentsInChildren<Collider>(true);
        foreach (Collider collider in colliders)
        {
            collider.enabled = false;
        }
    }

    public void DetachCamera()
    {
        // Without clamping there is nothing to release.
        if (m_Clamping == null)
            return;

        m_Clamping.Active = false;
    }


    protected override void Tick()
    {
        base.Tick();


        // The early return stops head following and rotation transfer while the golden bullet
        // flies or after the sniper dies.
        if (GoldenBullet.Instance.gameObject.activeInHierarchy || Sniper.Instance.GetComponent<InteractiveObject>().CurrentHitPoints <= 0)
        {
            HideDummy();
            return;
        }

        // keep the torso moving with and rotating with animations
        if (HeadTransformObject == null)
            HeadTransformObject = Utils.RecursiveFind(this.gameObject.transform, HeadTransform);
        if (HeadTransformObject != null)
        {
            Sniper.Instance.gameObject.transform.position = HeadTransformObject.position;
        }

        // Rotation is passed on only while the sniper is actually using this squaddie's clamping.
        if (m_Clamping != null && Sniper.Instance.VisionClamping == m_Clamping)
        {
            Vector3 currentEulerAngles = m_Clamping.transform.eulerAngles;
            Vector3 delta = currentEulerAngles - m_PreviousCameraRotation;

            // Each axis delta is wrapped into -180..180 so crossing 0/360 is not read as a
            // near-full turn. For example, previous 350 and current 10 give -340, plus 360 is 20.
            if (delta.x < -180)
                delta.x = delta.x + 360;
            if (delta.x > 180)
                delta.x = delta.x - 360;

            if (delta.y < -180)
                delta.y = delta.y + 360;
            if (delta.y > 180)
                delta.y = delta.y - 360;

            if (delta.z < -180)
                delta.z = delta.z + 360;
            if (delta.z > 180)
                delta.z = delta.z - 360;

            Sniper.Instance.ApplyExternalRotation(delta);
            m_PreviousCameraRotation = m_Clamping.transform.eulerAngles;
        }


        // Blends the aim toward the head's up vector by deltaTime times CenterCameraSpeed each
        // frame. Speed 2 at 0.016 s moves 3.2 percent of the way.
        if (CenterCameraSpeed != 0)
        {
            Vector3 AimVector = Sniper.Instance.gameObject.transform.forward;
            Vector3 PoseVector = HeadTransformObject.transform.up;
            Vector3 Lerped = Vector3.Lerp(AimVector, PoseVector, Time.deltaTime * CenterCameraSpeed);
            Sniper.Instance.gameObject.transform.forward = Lerped;
        }
    }

    /// <summary>
    /// Replaces the base Hit entirely, so no target controller, component or meter handling runs.
    /// </summary>
    public override void Hit(float damage, InteractiveObject attacker, Ray ray, string trigger, bool glancingHit, bool missedHit, bool instantUpdate)
    {
        KilledBy = attacker;

        InteractiveObject io = GetComponent<InteractiveObject>();
        io.CurrentHitPoints -= damage;
        // Reaching zero or below plays the Dead trigger and runs OnDeath.
        if (io.CurrentHitPoints <= 0)
        {
            SetAnimatorTrigger("Dead");
            OnDeath();
        }
    }
}

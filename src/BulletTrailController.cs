/**
  *  Bullet trail manager.
  */
using System.Collections;
using UnityEngine;

/// <summary>
/// Waits for the first-person model named by FirstPersonModel to be spawned, then takes the muzzle
/// flash's muzzle transforms, moves them under the camera, and on each shot fires one tracer and
/// one flash trigger per muzzle.
/// </summary>
public class BulletTrailController : IOComponent
{
    [Tooltip("Set to handle the bullet trails")]
    [SerializeField]
    public string FirstPersonModel;
    public MuzzleFlashEffect muzzleFlash;

    Transform[] m_MuzzleTransforms = null;

    public override void Init()
    {
        // The coroutine polls once per frame, so m_MuzzleTransforms stays null until the model
        // exists and EnableTrail does nothing before then.
        StartCoroutine(InitializeMuzzleFlashWhenModelIsAvailable());
    }

    public override void Uninit()
    {
        // Clearing the array first turns any later EnableTrail call into a no-op.
        m_MuzzleTransforms = null;
        muzzleFlash.Uninitialize();
    }

    /**
     *  Enables particles when shooting.
     */
    public void EnableTrail(Vector3 target)
    {
        if (m_MuzzleTransforms != null)
        {
            for (int index = 0; index < m_MuzzleTransforms.Length; ++index)
            {
                var transform = m_MuzzleTransforms[index];

                Vector3 fromPos = transform.position;
                TracerBulletManager.Instance.FireTracer(fromPos, target);

                // TriggerEffect runs once per muzzle, so a gun with two muzzles triggers the flash
                // twice for one shot.
                muzzleFlash.TriggerEffect();
            }
        }
    }

    IEnumerator InitializeMuzzleFlashWhenModelIsAvailable()
    {
        // Takes a while for model to be supplied
        InteractiveObject player;
        // The loop yields a frame while the name is empty, ScriptManager is missing or the model
        // is not yet spawned; player is read only after TryGetValue has succeeded.
        while (string.IsNullOrEmpty(FirstPersonModel) ||
            ScriptManager.Instance == null ||
            !ScriptManager.Instance.SpawnedInstances.TryGetValue(FirstPersonModel, out player))
        {
            yield return null;
        }

        muzzleFlash.Initialize(player.gameObject);
        m_MuzzleTransforms = muzzleFlash.muzzleTransforms;

        var cameraTransform = CameraManager.Instance.transform;

        for (int i = 0; i < m_MuzzleTransforms.Length; i++)
        {
            // Passing true keeps each muzzle's world position while it starts following the camera
            // instead of the model.
            m_MuzzleTransforms[i].SetParent(cameraTransform, true);
        }
    }
}

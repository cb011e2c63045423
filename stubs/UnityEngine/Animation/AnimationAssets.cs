// Stand-in for the Unity engine's animation assets and helpers (RuntimeAnimatorController, AnimatorOverrideController, AnimationClip, Animation, StateMachineBehaviour): controllers keep their clips and overrides; clips and the legacy Animation move nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>An animation clip; sampling moves nothing here.</summary>
    public class AnimationClip : Object
    {
        /// <summary>Poses the object at that time of the clip: nothing moves in the stand-in.</summary>
        public void SampleAnimation(GameObject go, float time)
        {
        }
    }

    /// <summary>The controller an Animator runs; controller assets are not loaded here, so it has no clips.</summary>
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get { return Clips(); } }

        internal virtual AnimationClip[] Clips()
        {
            return new AnimationClip[0];
        }
    }

    /// <summary>A controller that runs another one with some of its clips replaced, looked up by the original clip's name.</summary>
    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        private readonly Dictionary<string, AnimationClip> m_Overrides = new Dictionary<string, AnimationClip>();

        /// <summary>The controller whose clips are overridden.</summary>
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        /// <summary>The clip that replaces the named original clip (the original when none does); null clears the override.</summary>
        public AnimationClip this[string name]
        {
            get
            {
                AnimationClip clip;
                if (m_Overrides.TryGetValue(name, out clip))
                {
                    return clip;
                }
                return Original(name);
            }
            set
            {
                if (value == null)
                {
                    m_Overrides.Remove(name);
                }
                else
                {
                    m_Overrides[name] = value;
                }
            }
        }

        /// <summary>The original controller's clips, each replaced by its override.</summary>
        internal override AnimationClip[] Clips()
        {
            AnimationClip[] clips = runtimeAnimatorController != null ? runtimeAnimatorController.animationClips : new AnimationClip[0];
            for (int i = 0; i < clips.Length; i++)
            {
                AnimationClip replacement;
                if (clips[i] != null && m_Overrides.TryGetValue(clips[i].name, out replacement))
                {
                    clips[i] = replacement;
                }
            }
            return clips;
        }

        private AnimationClip Original(string name)
        {
            AnimationClip[] clips = runtimeAnimatorController != null ? runtimeAnimatorController.animationClips : new AnimationClip[0];
            for (int i = 0; i < clips.Length; i++)
            {
                if (clips[i] != null && clips[i].name == name)
                {
                    return clips[i];
                }
            }
            return null;
        }
    }

    /// <summary>The legacy animation component; it has no clip here, so nothing plays.</summary>
    public class Animation : Behaviour
    {
        /// <summary>Plays the default clip: false, as there is none.</summary>
        public bool Play()
        {
            return false;
        }
    }

    /// <summary>Script on an animator state; the stand-in's animator has no states that would call it.</summary>
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }
}

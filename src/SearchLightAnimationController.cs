/*
 * Starts a random animator state from anims once, then keeps animator speed equal to the game
 * speed every frame.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]

public class SearchLightAnimationController : MonoBehaviour {

    public string[] anims;
    private Animator m_Animator;
	
	void Start () {
        m_Animator = gameObject.GetComponent<Animator>();
        int anim = UnityEngine.Random.Range(0, anims.Length);
        m_Animator.Play(anims[anim]);
	}

    void Update()
    {
        m_Animator.speed = ScriptManager.Instance.GameSpeed;
    }
}

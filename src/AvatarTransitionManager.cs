/*
 * Plays a timed effect around an avatar change through the states LerpIn, Stay, LerpOut and None,
 * in one of two modes chosen by use_New. In the new mode, Update toggles three child objects on
 * timers: in shows for 0.333 s, stay shows until Finish, FakeStay holds 0.5 s more, and out shows
 * for 0.333 s. In the old mode, a plane's scale and _TintColor fade in and out over a third of a
 * second, while particle emission rates are zeroed and restored. Activate starts the sequence,
 * Finish ends it or defers the end until Stay, and Cancel stops everything at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class AvatarTransitionManager : MonoBehaviour 
{

    /// <summary>
    /// Selects the mode; it is read in Start, Activate, Finish, Cancel and every Update.
    /// </summary>
    public bool use_New = true;

    public AvatarTransitionState state;
    public ParticleSystem stayLoop;
    public bool isActive = false;
    /// <summary>
    /// Set when Finish arrives before the Stay state; the Stay case then calls AutoFinish on its
    /// next frame.
    /// </summary>
    private bool autoComplete = false;


    public GameObject transIn;
    public GameObject transStay;
    public GameObject transOut;

    /// <summary>
    /// Child particle systems other than stayLoop, filled only in old-mode Start.
    /// </summary>
    private List<ParticleSystem> particles = new List<ParticleSystem>();
    /// <summary>
    /// Constant zero rate assigned to silence emission.
    /// </summary>
    private ParticleSystem.MinMaxCurve zeroCurve = new ParticleSystem.MinMaxCurve(0);

    /// <summary>
    /// Emission modules and their original rates, captured per child system in Start so
    /// StartEmission can restore them.
    /// </summary>
    private ParticleSystem.EmissionModule[] emissionModules;
    private ParticleSystem.MinMaxCurve[] emissionRates;

    /// <summary>
    /// Time.time at the start of the current phase; each timed transition compares against it.
    /// </summary>
    private float timer;

    // Use this for initialization
    void Start()
    {
        if (use_New)
        {
            if (transIn && transStay && transOut)
            {
                transIn.SetActive(false);
                transStay.SetActive(false);
                transOut.SetActive(false);
            }

            if (stayLoop)
            {
                stayLoop.gameObject.SetActive(false);
            }

            if (planeRend)
            {
                planeRend.gameObject.SetActive(false);
            }
        }
        else
        {
            // Old-mode setup. It collects the child systems, saves their rates and silences them.
            // It takes the first child MeshRenderer as the plane, records its scale and a 90%
            // shrunken copy, and starts its tint as transparent black. stayLoop and a child
            // MeshRenderer must exist.
            ParticleSystem[] pss = GetComponentsInChildren<ParticleSystem>();
            emissionModules = new ParticleSystem.EmissionModule[pss.Length];
            emissionRates = new ParticleSystem.MinMaxCurve[pss.Length];

            particles.Clear();

            for (int i = 0; i < pss.Length; i++)
            {
                if (pss[i] != stayLoop)
                {
                    particles.Add(pss[i]);
                }

                // Emission module structs act as handles into their particle system, so assigning
                // rate on these stored copies later changes the live system.
                emissionModules[i] = pss[i].emission;
                emissionRates[i] = emissionModules[i].rate;
            }

            StopEmission();

            planeRend = GetComponentInChildren<MeshRenderer>();
            plane = planeRend.transform;



            planeNormal = plane.localScale;
            planeShrinked = plane.localScale * 0.9f;

            // Renderer.material returns this renderer's own material instance, so tint changes do
            // not affect other objects.
            mat = planeRend.material;
            fullCol = mat.GetColor("_TintColor");

            Color black = Color.black;
            black.a = 0;
            mat.SetColor("_TintColor", black);

            stayLoop.Stop();
        }
    }

    /// <summary>
    /// Re-enables the object and component, restarts the timer in LerpIn and clears any deferred
    /// finish. The new mode shows transIn; the old mode starts the loop and resets the plane to its
    /// shrunken, black start.
    /// </summary>
    public void Activate()
    {
        this.gameObject.SetActive(true);
        this.enabled = true;

        timer = Time.time;
        state = AvatarTransitionState.LerpIn;
        isActive = true;
        autoComplete = false;

        if (use_New)
        {
            if (transIn)
            {
                transIn.SetActive(true);
            }
        }
        else
        {
            stayLoop.Play();

            //update transition to zero
            plane.localScale = Vector3.Lerp(planeShrinked, planeNormal, 0);
            lerpColor = Color.Lerp(Color.black, fullCol, 0);
            mat.SetColor("_TintColor", lerpColor);
        }
    }

    /// <summary>
    /// Only acts in Stay. There, the new mode waits in FakeStay before showing the out effect,
    /// while the old mode stops the loop, bursts particles and restores emission. Called in any
    /// other state, it only sets autoComplete, and the next Activate clears it.
    /// </summary>
    public void Finish()
    {
        if (state == AvatarTransitionState.Stay)
        {
            state = AvatarTransitionState.LerpOut;
            timer = Time.time;

            if (use_New)
            {
                state = AvatarTransitionState.FakeStay;
            }
            else
            {
            stayLoop.Stop();
            Pouf();
            StartEmission();
        }
        }
        else
        {
            autoComplete = true;
        }
    }

    /// <summary>
    /// Like Finish, this restarts the timer, so the timed exit phases measure from this
    /// point.
    /// </summary>
    private void AutoFinish()
    {
        state = AvatarTransitionState.LerpOut;
        autoComplete = false;
        timer = Time.time;

        if (use_New)
        {
            state = AvatarTransitionState.FakeStay;
            timer = Time.time;
        }
        else
        {
            stayLoop.Stop();
            Pouf();
            StartEmission();
        }
    }



    /// <summary>
    /// Stops at once, whatever the state, and turns off both the component and its GameObject, so
    /// Activate is needed to run again.
    /// </summary>
    public void Cancel()
    {
        state = AvatarTransitionState.None;
        this.enabled = false;
        this.gameObject.SetActive(false);
        isActive = false;
        autoComplete = false;

        if (use_New)
        {
            if (transIn && transStay && transOut)
            {
                transIn.SetActive(false);
                transStay.SetActive(false);
                transOut.SetActive(false);
            }
        }
        else
        {
            stayLoop.Stop();

            //update transition to zero
            plane.localScale = Vector3.Lerp(planeShrinked, planeNormal, 0);
            lerpColor = Color.Lerp(Color.black, fullCol, 0);
            mat.SetColor("_TintColor", lerpColor);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (use_New)
        {
            EvaluateNewTransition();
        }
        else
        {
            EvaluateTransition();
        }
    }

    private void EvaluateNewTransition()
    {
        switch (state)
        {

            // Hides all three effects and disables this component, which stops Update until
            // Activate.
            case AvatarTransitionState.None:
                if (transIn && transStay && transOut)
                {
                    transIn.SetActive(false);
                    transStay.SetActive(false);
                    transOut.SetActive(false);
                }
                this.enabled = false;
                break;

            case AvatarTransitionState.LerpIn:

                // After 0.333 s, swaps the in effect for the stay effect and restarts the timer.
                if (Time.time > timer + 0.333f)
                {
                    state = AvatarTransitionState.Stay;
                    if (transIn && transStay)
                    {
                        transIn.SetActive(false);
                        transStay.SetActive(true);
                    }
                    timer = Time.time;
                }

                break;
            case AvatarTransitionState.Stay:

                // Stay has no timer; it lasts until Finish is called or a deferred finish is
                // pending.
                if (autoComplete)
                {
                    AutoFinish();
                }

                break;

            case AvatarTransitionState.FakeStay:
                // Keeps the stay effect visible 0.5 s more before switching to the out effect.
                if (Time.time > timer + 0.5f)
                {
                    timer = Time.time;
                    state = AvatarTransitionState.LerpOut;
                    if (transIn && transStay && transOut)
                    {
                        transIn.SetActive(false);
                        transStay.SetActive(false);
                        transOut.SetActive(true);
                    }
                }
                break;

            case AvatarTransitionState.LerpOut:

                // After the out effect has shown for 0.333 s, hides everything; the None case
                // disables the component on the next frame.
                if (Time.time > timer + 0.333f)
                {
                    state = AvatarTransitionState.None;

                    if (transIn && transStay && transOut)
                    {
                        transIn.SetActive(false);
                        transStay.SetActive(false);
                        transOut.SetActive(false);
                    }
                }
                break;
        }
    }

    void EvaluateTransition()
    {

        switch (state)
        {
            case AvatarTransitionState.None:
                this.enabled = false;
                break;

            case AvatarTransitionState.LerpIn:
                EvaluateFade(true);
                break;

            case AvatarTransitionState.Stay:

                if (autoComplete)
                {
                    AutoFinish();
                }

                break;

            case AvatarTransitionState.LerpOut:
                EvaluateFade(false);

                if (Time.time > timer + 0.5f)
                {
                    StopEmission();
                }
                break;
        }
    }

    /// <summary>
    /// The progress is elapsed time times 3, so a full fade takes 0.333 s. Example: 0.1 s into
    /// LerpIn gives 0.3, so the plane is at 93% of normal scale with 30% of fullCol; 0.1 s into
    /// LerpOut gives 0.7. Passing 1 in LerpIn moves to Stay, and dropping below 0 in LerpOut ends
    /// at None. Vector3.Lerp and Color.Lerp clamp the factor to [0, 1], so overshoot does not
    /// distort the plane.
    /// </summary>
    void EvaluateFade(bool lerpIn)
    {

        if (lerpIn)
        {
            lerpValue = (Time.time - timer) * 3f;
        }
        else
        {
            lerpValue = 1f - ((Time.time - timer) * 3f);
        }

        if (lerpValue > 1)
        {
            lerpValue = 1;

            if (state == AvatarTransitionState.LerpIn)
            {
                state = AvatarTransitionState.Stay;
            }
        }

        if (lerpValue < 0)
        {
            if (state == AvatarTransitionState.LerpOut)
            {
                state = AvatarTransitionState.None;
                autoComplete = false;
                isActive = false;
                this.enabled = false;
            }
        }

        //update transition
        plane.localScale = Vector3.Lerp(planeShrinked, planeNormal, lerpValue);
        lerpColor = Color.Lerp(Color.black, fullCol, lerpValue);
        mat.SetColor("_TintColor", lerpColor);
    }

    /// <summary>
    /// Emits a one-off burst of 20 particles from each collected system.
    /// </summary>
    private void Pouf()
    {
        for (int i = 0; i < particles.Count; i++)
        {
            particles[i].Emit(20);
        }
    }

    /// <summary>
    /// Restores each saved emission rate and resets the fade progress to 0.
    /// </summary>
    void StartEmission()
    {
        lerpValue = 0;

        for (int i = 0; i < particles.Count; i++)
        {
            emissionModules[i].rate = emissionRates[i];
        }
    }

    void StopEmission()
    {
        for (int i = 0; i < particles.Count; i++)
        {
            emissionModules[i].rate = zeroCurve;
        }
    }

    /// <summary>
    /// Fade progress and the tint derived from it, shared by EvaluateFade, StartEmission, Activate
    /// and Cancel.
    /// </summary>
    float lerpValue;
    Color lerpColor;

    /// <summary>
    /// Old-mode plane renderer, material, full tint and scales, all set in Start.
    /// </summary>
    private MeshRenderer planeRend;
    private Material mat;
    private Color fullCol;
    private Vector3 planeNormal;
    private Vector3 planeShrinked;
    private Transform plane;

}

/*
 * Shows a player or opponent emote sprite by activating the image's parent for duration seconds.
 * Update counts each side's timer down only while its parent is active and hides the parent once
 * the timer reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageEmoteDisplayer : MonoBehaviour
{
    public Image playerImage;
    public Image opponentImage;
    public float duration;
    
    private float m_PlayerTimer;
    private float m_OpponentTimer;

    void Update()
    {
        if (playerImage.transform.parent.gameObject.activeInHierarchy)
        {
            m_PlayerTimer -= Time.deltaTime;
            playerImage.transform.parent.gameObject.SetActive(m_PlayerTimer > 0.0f);
        }

        if (opponentImage.transform.parent.gameObject.activeInHierarchy)
        {
            m_OpponentTimer -= Time.deltaTime;
            opponentImage.transform.parent.gameObject.SetActive(m_OpponentTimer > 0.0f);
        }
    }

    public void DisplayImageEmote(Sprite emote, bool isPlayer)
    {
        if (isPlayer)
        {
            // Calling again while an emote is shown restarts the countdown from the full duration.
            m_PlayerTimer = duration;
            playerImage.sprite = emote;
            playerImage.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            m_OpponentTimer = duration;
            opponentImage.sprite = emote;
            opponentImage.transform.parent.gameObject.SetActive(true);
        }

    }

    public void Hide(bool isPlayer)
    {
        Image activeImage = isPlayer ? playerImage : opponentImage;
        // Hiding early leaves the timer as it is; the next display resets it.
        activeImage.transform.parent.gameObject.SetActive(false);
    }
}

/*
 * Shows a text emote for the player or the opponent for duration seconds each. A new emote on the
 * same side replaces the text and restarts its timer, and Update counts down only a visible side
 * and hides it once its timer is no longer above zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextEmoteDisplayer : MonoBehaviour
{
    public Text playerText;

    public Text opponentText;

    public float duration;

    private float m_PlayerTimer;

    private float m_OpponentTimer;

    private void Update()
    {
        if (playerText.gameObject.activeSelf)
        {
            m_PlayerTimer -= Time.deltaTime;
            playerText.gameObject.SetActive(m_PlayerTimer > 0f);
        }
        if (opponentText.gameObject.activeSelf)
        {
            m_OpponentTimer -= Time.deltaTime;
            opponentText.gameObject.SetActive(m_OpponentTimer > 0f);
        }
    }

    public void DisplayTextEmote(string text, bool isPlayer)
    {
        if (isPlayer)
        {
            m_PlayerTimer = duration;
            playerText.text = text;
            playerText.gameObject.SetActive(true);
        }
        else
        {
            m_OpponentTimer = duration;
            opponentText.text = text;
            opponentText.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Hides the text at once without resetting the timer; the next DisplayTextEmote sets the timer
    /// again.
    /// </summary>
    public void Hide(bool isPlayer)
    {
        Text text = ((!isPlayer) ? opponentText : playerText);
        text.gameObject.SetActive(false);
    }
}

using HfxLocalization;
using UnityEngine;
using UnityEngine.UI;

public class ResultScreenTallyBox : MonoBehaviour 
{
    private int _value;

    public int Value 
    {
        get 
        {
            return _value;
        }

        set
        {
            _value = value;

            // The loc engine thinks < 0 is an error - this is the inelegant way of dealing with it
            m_ScoreText.text = ( value <= 0 ) ? TextLocalizationHelper.ExpandLocPlaceholders("$[54:N/A]") : string.Format( "+{0}", value );
        }
    }

    [SerializeField]
	UnityEngine.UI.Text m_ScoreText; 
    [SerializeField]
    GameObject m_bonusRoot;
    [SerializeField]
	UnityEngine.UI.Text m_BonusText;
    [SerializeField]
	UnityEngine.UI.Text m_MessageText; 
    [SerializeField]
	UnityEngine.UI.Image m_Icon;

    [SerializeField] private Animator m_animator;
    
    void Awake()
    {
        m_bonusRoot.SetActive( false );
    }

/*  
 * ShowResultBonus: Shows a result bonus / adds to running total
 */
    
    public void ShowResultBonus( Sprite image, string message, int amount )
    {  
        // Goes through the Value setter, so the score text is redrawn with the new running total.
        Value += amount;

        m_bonusRoot.SetActive( true );

        m_Icon.sprite = image; 
        m_BonusText.text = string.Format( "+{0}", amount ); 
        m_MessageText.text = message;

        m_animator.SetTrigger( "Tick" );
    }
}

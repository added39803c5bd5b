/*
 * Sets the first child Text to a serialized highlight colour while the pointer is over this
 * object. When the pointer leaves, it restores the colour captured at Start.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EmHoverTextColor : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler  
{
    [SerializeField]
    private Color m_highLightColor = Color.white;
    private Color m_oldColor = Color.white;
    private Text m_Text;
    void Start()
    {
        if (transform.GetComponentInChildren<Text>() != null)
        {
            m_Text = transform.GetComponentInChildren<Text>();
            m_oldColor = m_Text.color;
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // m_Text stays null if no child Text existed at Start, and in that case both handlers do
        // nothing.
        if (m_Text)
        {
            m_Text.color = m_highLightColor;
        }
    }

    //当光标离开目标边界，触发  
    public void OnPointerExit(PointerEventData eventData)
    {
        if (m_Text)
        {
            m_Text.color = m_oldColor;
        }
    }
}

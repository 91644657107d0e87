/*
 * Wraps one TextMeshPro field so callers can read or replace a chat bubble's text through the Text
 * property.
 */
using TMPro;
using UnityEngine;

public class ChatBubbleController : MonoBehaviour
{
	[SerializeField]
	private TMP_Text m_TextField;

	public string Text
	{
		get
		{
			return m_TextField.text;
		}
		set
		{
			m_TextField.text = value;
		}
	}
}

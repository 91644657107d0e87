/*
 * Shows one chat exchange as a list item by writing the question and the answer into its two text
 * fields.
 */
using TMPro;
using UnityEngine;

public class AIChatItemController : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _question;
    [SerializeField] private TextMeshProUGUI _answer;

    public void SetText(string q, string a)
    {
        _question.text = q;
        _answer.text = a;
    }
}

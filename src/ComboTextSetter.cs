/*
 * Writes BlockItem's shared combo count into the label, e.g. "3 Combo".
 */
using UnityEngine;
using UnityEngine.UI;

public class ComboTextSetter : MonoBehaviour
{
    public Text myText;

    public void ChangeText()
    {
        myText.text = string.Format("{0} Combo", BlockItem.ComboCnt.ToString());
    }
}

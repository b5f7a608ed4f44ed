/*
 * Recolors the first ten items every frame, in edit mode too, using colors stepped evenly between
 * the gradient's two end colors.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class ColorTester : MonoBehaviour
{
    public List<BlockItem> items;

    [SerializeField]
    private Gradient _effectGradient = new Gradient
    {
        colorKeys = new[]
       {
            new GradientColorKey(Color.black, 0),
            new GradientColorKey(Color.white, 1),
        }
    };


    private void Update()
    {
        Debug.Log("1");

        for (int i = 0; i < 10; i++)
        {
            float t = i / 10f;
            // Only the end colors are blended, so inner keys are ignored; t runs from 0 up to 0.9.
            Color color = Color.Lerp(_effectGradient.Evaluate(0), _effectGradient.Evaluate(1), t);
            items[i].SetColorInEditor(color);
        }
    }

}

/*
 * Every frame, in the editor and in play mode, makes the attached UITexture aspect-fill once Start
 * has cached it.
 */
using UnityEngine;

[RequireComponent(typeof(UITexture))]
[ExecuteInEditMode]
public class AspectFillingTexture : MonoBehaviour
{
    [System.NonSerialized]
    private UITexture _texture;

    void Start()
    {
        _texture = GetComponent<UITexture>();
    }

    void Update()
    {
        // Stays null until Start runs, so Update does nothing before then.
        if (_texture != null)
        {
            _texture.AspectFill();
        }
    }
}

/*
 * Every frame, in the editor and in play mode, makes the attached UITexture aspect-fit, using the
 * reference Start caches.
 */
using UnityEngine;

[RequireComponent(typeof(UITexture))]
[ExecuteInEditMode]
public class AspectFittingTexture : MonoBehaviour
{
    [System.NonSerialized]
    private UITexture _texture;

    void Start()
    {
        _texture = GetComponent<UITexture>();
    }

    void Update()
    {
        // Null until Start has run, so earlier Update calls are skipped.
        if (_texture != null)
        {         
            _texture.AspectFit();
        }
    }
}

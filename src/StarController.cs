/*
 * Shows part of a rating on one star split into two halves. Star does this by turning the half
 * images on or off, and StarHide by turning the half background objects on or off. Each getter
 * adds 0.5 for every half that is showing, so it reads back in steps of 0.5.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class StarController : MonoBehaviour
{
    [SerializeField] private Image _leftHalfImage;
    [SerializeField] private Image _rightHalfImage;
    [SerializeField] private GameObject _leftHalfBackground;
    [SerializeField] private GameObject _rightHalfBackground;

    internal float Star
    {
        get
        {
            float count = 0f;

            if (_leftHalfImage.enabled)
            {
                count += 0.5f;
            }
            if (_rightHalfImage.enabled)
            {
                count += 0.5f;
            }
            return count;
        }
        set
        {
            // Each half uses its own threshold. A value of 0.3 turns on only the left half and
            // reads back as 0.5, while 0.7 turns on both halves and reads back as 1.
            _leftHalfImage.enabled = value > 0f;
            _rightHalfImage.enabled = value > 0.5f;
        }
    }

    internal float StarHide
    {
        get
        {
            float count = 0f;

            // This uses activeInHierarchy, so a half counts as hidden when an inactive parent
            // hides it, even if its own active flag is set.
            if (_leftHalfBackground.activeInHierarchy)
            {
                count += 0.5f;
            }
            if (_rightHalfBackground.activeInHierarchy)
            {
                count += 0.5f;
            }
            return count;
        }
        set
        {
            _leftHalfBackground.SetActive(value > 0f);
            _rightHalfBackground.SetActive(value > 0.5f);
        }
    }
}

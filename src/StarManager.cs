/*
 * Spreads one rating across an ordered list of stars and adds their halves back up into a total.
 * An inspector flag chooses whether the setter changes the star images or the star background
 * objects.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StarManager : MonoBehaviour
{
    [SerializeField] private bool _hideNotActiveStars;
    [SerializeField] private List<StarController> _starControllers;

    /// <summary>
    /// When get - count full starts
    /// When set - set value for starts
    /// </summary>
    internal float ActiveStars
    {
        get
        {
            return _starControllers.Sum(obj => obj.Star);
        }
        set
        {
            // A negative rating is ignored and leaves every star as it was.
            if (value < 0f)
            {
                return;
            }
            for (int i = 0; i < _starControllers.Count; ++i)
            {
                var star = _starControllers[i];

                if (!_hideNotActiveStars)
                {
                    // Each star gets the rating minus its index. For 2.5, star 0 gets 2.5 (full),
                    // star 1 gets 1.5 (full), star 2 gets 0.5 (left half) and star 3 gets -0.5
                    // (empty).
                    star.Star = value - i;
                }
                else
                {
                    star.StarHide = value - i;
                }
            }
        }
    }
}

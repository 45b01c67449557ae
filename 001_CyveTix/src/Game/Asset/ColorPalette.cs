/*
 * A ScriptableObject asset holding an editable list of colors. Lookups return white for an index
 * outside the array, and variants give a color with a set alpha or blended toward black or white.
 */
using UnityEngine;

namespace CyveTix.Game.Asset
{
    [CreateAssetMenu(fileName = "ColorPalette", menuName = "CyveTix/Color Palette", order = 1)]
    public class ColorPalette : ScriptableObject
    {
        public Color[] colors;

        public int Count { get { return colors.Length; } }

        public Color GetColor( int index )
        {
            if ( index < 0 || index >= colors.Length  )
            {
                return Color.white;
            }
            return colors[index];
        }

        public Color GetColor(int index, float alpha)
        {
            Color cc = GetColor(index);
            return new Color(cc.r, cc.g, cc.b, alpha);
        }

        public Color GetDarkerColor( int index, float adjust )
        {
            // adjust is clamped to 0..1, so 0.25 moves the color a quarter of the way to black.
            return Color.Lerp( GetColor(index), Color.black, Mathf.Clamp01(adjust) );
        }

        public Color GetBrighterColor(int index, float adjust)
        {
            return Color.Lerp(GetColor(index), Color.white, Mathf.Clamp01(adjust));
        }
    }
}

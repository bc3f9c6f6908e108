using UnityEngine;

namespace chat.entity
{
    /// <summary>
    /// Running average, in HSV, of the colours of the messages under one pin.
    /// </summary>
    public class ColorSum
    {
        private Vector3 sumHSV;
        private int count;

        public Vector3 colorHSV { get; private set; }
        public Color color { get; private set; }

        public ColorSum(Vector3 hsv)
        {
            sumHSV = Vector3.zero;
            count = 0;
            AddColor(hsv);
        }

        public Color AddColor(Vector3 hsv)
        {
            sumHSV += hsv;
            count++;
            colorHSV = sumHSV / count;
            color = Color.HSVToRGB(colorHSV.x, colorHSV.y, colorHSV.z);
            return color;
        }
    }
}

/*
 * Draws normally distributed floats with the polar Box-Muller method, then fits them into a range
 * by clamping or by reflecting.
 */
using UnityEngine;

public class GaussianRandom  {

	public static float RangeToMin(float min, float max)
    {
        // Samples over a range twice as wide, centred on min, and mirrors values below min back
        // above it, so results crowd near min. For min 2 and max 4 it samples [0, 4], and a draw
        // of 1.5 becomes 2.5.
        float takeMe = Range(min - (max - min), max);
        if (takeMe >= min) {
            return takeMe;
        } else
        {
            return min + (min - takeMe);
        }
    }

    public static float Range(float min, float max)
    {
        double mean = (min + max) / 2d;
        // Three standard deviations reach each end: Range(0, 6) has mean 3 and deviation 1, and
        // rarer draws are clamped.
        double stdDev = (max - mean) / 3;
        float result = NextGaussianDouble((float)mean,(float) stdDev);
        if (result < min)
        {
            result = min;
        }
        else if(result > max)
        {
            result = max;
        }

        return result;
    }

    public static float NextGaussianDouble(float mean, float stdDev)
    {
        return NextGaussianDouble() * stdDev + mean;
    }


    // Taken from https://www.taygeta.com/random/gaussian.html
    public static float NextGaussianDouble()
    {
        double x1, x2, w, y1;
        do
        {
            x1 = 2.0 * Random.Range(0f, 1f) - 1.0;
            x2 = 2.0 * Random.Range(0f, 1f) - 1.0;
            w = x1 * x1 + x2 * x2;
        } while (w >= 1.0);

        var c = System.Math.Sqrt((-2.0 * System.Math.Log(w)) / w);
        y1 = x1 * c;

        return (float)y1;
    }
}

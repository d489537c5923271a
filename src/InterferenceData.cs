/*
 * Drives a wave interference display in two ways. Init puts a wave-shader material on a mesh, and
 * the public setters write source count, positions, frequency, width and wall settings straight
 * into that material. Separately, a grid simulation keeps two fields per cell, func and funci.
 * updateRipple steps them toward each cell's neighbour average, setSource forces the oscillator
 * cells, and draw2dView colours a pixel buffer. ReInit allocates and clears the grid arrays, so it
 * must run before any simulation step.
 */
using UnityEngine;
using System.Threading;
using System;
using CepTool;


/// <summary>
/// Only SWF_SIN sets source values in setSource; any other waveform leaves the sources at zero.
/// </summary>
enum SourceWaveType
{
    SWF_SIN,
    SWF_SQUARE
}

namespace VLabGeneralAbility
{
    public class InterferenceData : MonoBehaviour
    {
        /// <summary>
        /// Passes per loop in updateRipple; each pass advances time and reapplies the sources.
        /// </summary>
        public int iterCount = 1;
        /// <summary>
        /// Set by SetSourceCount; it also bounds the source loops in setSource, and wall changes
        /// are ignored while it is 0.
        /// </summary>
        public int sourceCount = 1;

        public Color wallColor = new Color(0, 1, 1);
        public Color posColor = new Color(0.16f, 0.13f, 1);//青 (blue) 
        public Color negColor = new Color(0.00f, 0.09f, 1);
        public Color zeroColor = new Color(0.00f, 0.18f, 0.36f);//青 (blue) 
        public Color posMedColor;
        public Color negMedColor;
        public Color medColor;
        public Color sourceColor = Color.white;

        float dampcoef = 1.0f;
        double t = 0;
        /// <summary>
        /// Grid cells drawn per axis; winSize_width and winSize_height give the pixel buffer size,
        /// and draw2dView scales one to the other.
        /// </summary>
        public int windowWidth = 290;
        public int windowHeight = 290;

        public int winSize_width = 290;
        public int winSize_height = 290;

        /// <summary>
        /// Hidden border in grid cells; ReInit lowers damping inside it and calcExceptions copies
        /// wall state across it.
        /// </summary>
        public int windowOffsetX;
        public int windowOffsetY;

        int gridSizeX;
        int gridSizeY;
        int windowBottom;
        int windowRight;
        double mediumMaxIndex = 0.5;
        int mediumMax = 191;

        Material wave;

        /// <summary>
        /// Holds up to 20 sources; setSource reads entries 0 to sourceCount-1, which must be
        /// filled.
        /// </summary>
        OscSource[] sources = new OscSource[20];
        SourceWaveType sourceWaveform = SourceWaveType.SWF_SIN;
        bool sourcePlane = false;
        int sourceFreqCount = -1;

        int freqBar = 15;
        double freqTimeZero;
        double freqMult = 0.023333299905061722;

        float brightnessBar = 655;

        float brightMult = 1;

        int gridSizeXY;
        int gw;
        /// <summary>
        /// Flat per-cell arrays indexed x + gw * y: func and funci hold the wave state, damp the
        /// decay factor, and exceptional marks cells needing the wall and medium branch.
        /// </summary>
        float[] func, funci, damp;
        bool[] exceptional;
        int[] medium;
        bool[] walls;

        Color[] pixels;


        Thread thread = null;

        /// <summary>
        /// Works only if the shader loads and the target has a MeshRenderer; otherwise wave stays
        /// null and every setter returns early. On success it applies the zero-source state.
        /// </summary>
        public void Init(Transform fabo)
        {
            Shader shader = ResourceHelper.LoadShader("Wave/Diffraction");
            if(shader!=null&&fabo.GetComponent<MeshRenderer>()!=null)
            {
                wave = new Material(shader);
                fabo.GetComponent<MeshRenderer>().material = wave;
                wave.SetFloat("Crevice_center", 0.5f);
                wave.SetFloat("WallWidth", 0.0f);
                SetSourceCount(0,false,0);
            }
        }

        /// <summary>
        /// Counts other than 0, 1 or 2 leave the shader and sourceCount unchanged but still apply
        /// the wall choice. Count 0 sets the wall flag with a zero gap, and because ShowWall and
        /// HideWall return while sourceCount is 0, the isWall argument then has no effect.
        /// </summary>
        public void SetSourceCount(int _sourceCount,bool isWall,float interval)
        {
            if (wave == null) return;
            switch (_sourceCount)
            {
                case 0:
                    wave.SetFloat("wallPos_X", 0.0f);
                    wave.SetFloat("Crevice_width", 0);
                    wave.SetFloat("isWall", 1.0f);
                    sourceCount = 0;
                    break;
                case 1:
                    wave.SetFloat("isSingle", 0.0f);
                    sourceCount = 1;
                    break;
                case 2:
                    wave.SetFloat("isSingle", 1.0f);
                    sourceCount = 2;
                    break;
            }

            if (isWall)
            {
                ShowWall(interval);
            }else
            {
                HideWall();
            }
        }

        /// <summary>
        /// Speeds below 1 are ignored; otherwise the value goes to the shader's frequency.
        /// </summary>
        public void SetIterSpeed(int _speed)
        {
            if (_speed < 1 || wave == null) return;
            wave.SetFloat("frequency", _speed);
        }

        /// <summary>
        /// x must lie in 0..0.5 and y in 0..1, or the call is ignored. Index 1 or 2 picks the
        /// shader source vector, and other indices do nothing.
        /// </summary>
        public void SetSourcePosition(int sourceIndex,float x, float y)
        {
            if (x < 0 || x > 0.5 || y < 0 || y > 1 || wave == null) return;
            switch (sourceIndex)
            {
                case 1:
                    Vector4 pos1 = new Vector4(x, y, 0, 0);
                    wave.SetVector("waveSource", pos1);
                    break;
                case 2:
                    Vector4 pos2 = new Vector4(x, y, 0, 0);
                    wave.SetVector("waveSource2", pos2);
                    break;
                default:
                    break;
            }
            
        }

        public void SetSourceWidth(float width)
        {
            if (wave == null) return;
            wave.SetFloat("diffraction_waveLenght", width);
        }

        /// <summary>
        /// An interval outside 0..2 is ignored; the wall's x is fixed at 0.7 and interval becomes
        /// the gap width.
        /// </summary>
        private void ShowWall(float interval)
        {
            if (interval< 0 || interval > 2 || wave == null) return;
            if (sourceCount == 0) return;
            wave.SetFloat("wallPos_X", 0.7f);
            wave.SetFloat("isWall", 1.0f);
            wave.SetFloat("Crevice_width", interval);
        }

        private void HideWall()
        {
            if (wave == null) return;
            if (sourceCount == 0) return;
            wave.SetFloat("isWall", 0.0f);
        }

        /// <summary>
        /// Allocates every per-cell array for gridSizeX * gridSizeY cells, with gw (set to
        /// gridSizeY) as the row stride. It sets all damping to 1, lowers the border, then clears
        /// fields, walls and media before exceptions are recomputed.
        /// </summary>
        private void ReInit()
        {
            gridSizeXY = gridSizeX * gridSizeY;
            gw = gridSizeY;

            func = new float[gridSizeXY];
            funci = new float[gridSizeXY];
            damp = new float[gridSizeXY];
            exceptional = new bool[gridSizeXY];
            medium = new int[gridSizeXY];
            walls = new bool[gridSizeXY];

            for (int i = 0; i != gridSizeXY; i++)
                damp[i] = 1.0f;
            // At border depth j the factor is 0.999 - (windowOffsetX - j) * 0.002, written on all
            // four sides. With windowOffsetX 20 the outer ring gets 0.959 and the ring at j 19
            // gets 0.997, so amplitude is cut more per pass nearer the edge.
            for (int j = 0; j != windowOffsetX; j++)
            {
                for (int i = 0; i != gridSizeX; i++)
                {
                    float d;
                    damp[i + (gridSizeY - 1 - j) * gw] = d =
                        (float)(0.999 - (windowOffsetX - j) * 0.002);
                    damp[i + j * gw] = d = d;
                    damp[gridSizeX - 1 - j + gw * i] = d = d;
                    damp[j + gw * i] = d = d;
                }
            }

            DoBlank();
            DoBlankWalls();
            calcExceptions();
        }

        void DoBlank()
        {
            for (int i = 0; i != gridSizeXY; i++)
                func[i] = funci[i] = 0;
        }

        void DoBlankWalls()
        {
            for (int i = 0; i != gridSizeXY; i++)
            {
                walls[i] = false;
                medium[i] = 0;
            }
        }


        /// <summary>
        /// Copies wall state from the window's edge cells across the hidden border. It then flags
        /// as exceptional each interior cell that is a wall, touches a wall, differs in medium from
        /// a horizontal neighbour, or meets the extra medium test below. The four corner-adjacent
        /// cells are always flagged.
        /// </summary>
        void calcExceptions()
        {
            int i, j;
            for (i = 0; i != gridSizeX; i++)
            {
                for (j = 0; j < windowOffsetY; j++)
                {
                    walls[i + gw * j] = walls[i + gw * windowOffsetY];
                    walls[i + gw * (gridSizeY - j - 1)] = walls[i + gw * (gridSizeY - windowOffsetY - 1)];
                }
            }
            for (j = 0; j != gridSizeY; j++)
            {
                for (i = 0; i < windowOffsetX; i++)
                {
                    walls[i + gw * j] = walls[windowOffsetX + gw * j];
                    walls[gridSizeX - i - 1 + gw * j] = walls[gridSizeX - windowOffsetX - 1 + gw * j];
                }
            }

            for (i = 1; i < gridSizeX - 1; i++)
            {
                for (j = 1; j < gridSizeY - 1; j++)
                {
                    int p = i + gw * j;
                    exceptional[p] = walls[p - 1] || walls[p + 1] || walls[p - gw] || walls[p + gw] ||
                        walls[p] || medium[p] != medium[p - 1] || medium[p] != medium[p + 1];
                    if ((i == 1 || i == gridSizeX - 2) && (medium[p] != medium[gridSizeX - 1 - i + gw * (j + 1)]) ||
                     (medium[p] != medium[gridSizeX - 1 - i + gw * (j - 1)]))
                    {
                        exceptional[p] = true;
                    }
                }
            }

            // make sure source isn't set to wall
            exceptional[1 + gw] = exceptional[gridSizeX - 2 + gw] = exceptional[gridSizeX -2 + (gridSizeY -2) * gw] = exceptional[1 + (gridSizeY-2)*gw] = true;
        }

       
        //波的编写部分
        void updateRipple()
        {
            // Endless loop for a worker thread: every 30 ms it runs iterCount passes over rows 1
            // to gridSizeY-2, walking each row from right to left. It ends only through an
            // exception, whose message is logged.
            try
            {
                while (true)
                {
                    System.Threading.Thread.Sleep(30);
                    int i, j;

                    int scaleval = 5;

                    // l is 0.25; it is both the phase used for the rotation coefficients and the
                    // time added per pass.
                    double l = scaleval * 0.05;

                    int y, x;
                    int x1 = (gridSizeX - 1);
                    int y1 = (gridSizeY - 1);
                    for (j = 0; j != iterCount; j++)
                    {
                        int topx = 1;
                        int topy = y1;
                        int sign = 1;
                        float yphasex = 0;
                        float sn = 0, cs = 0;
                        // Starting oldmedium at -1 makes the first exceptional cell of each pass
                        // compute the coefficients.
                        int oldmedium = -1;


                        for (y = topx; y != topy; y += sign)
                        {
                            int x0 = x1 - 1;
                            int endx = 0;
                            int endsign = -1;

                            // p1 starts at column gridSizeX-2 and steps left; p2 is column 0,
                            // where the walk stops.
                            int p1 = y * gw + x0, p2 = y * gw + endx;
                            while (p1 != p2)
                            {
                                float v, dv;
                                float topval = func[p1 - 1];
                                float rightval = func[p1 + 1];
                                float topvval = func[p1 - gw];
                                float down = func[p1 + gw];
                                // Neighbour average; the update below rotates each cell's offset
                                // from this value.
                                float val = (rightval + topval + down + topvval) * 0.25f;

                                if (exceptional[p1])
                                {
                                    // The coefficients depend only on the medium, so they are
                                    // recomputed only when it changes. For medium 0 the phase is
                                    // 0.25, giving sn = sin(0.25) and cs = 1 - sqrt(4 sin²(0.125)
                                    // - sn²).
                                    if (oldmedium != medium[p1])
                                    {
                                        oldmedium = medium[p1];
                                        double phase = l * (1 - mediumMaxIndex / mediumMax * oldmedium);
                                        yphasex = Mathf.Sin((float)phase / 2);
                                        sn = (float)(Mathf.Sin((float)phase) * dampcoef);
                                        cs = (float)(1f - Mathf.Sqrt(4 * yphasex * yphasex - sn * sn));
                                    }

                                    // Wall cells are skipped and keep their value; a wall on any
                                    // side counts as 0 in the average.
                                    if (walls[p1])
                                    {
                                        p1 += endsign;
                                        continue;
                                    }
                                    // blocked in certain directions
                                    if (walls[p1 - 1])
                                        topval = 0;
                                    if (walls[p1 + 1])
                                        rightval = 0;
                                    if (walls[p1 - gw])
                                        topvval = 0;
                                    if (walls[p1 + gw])
                                        down = 0;
                                    // recalc val
                                    val = (rightval + topval + down + topvval) * 0.25f;
                                }

                                //传播
                                v = dv = 0;
                                // Damping of exactly 1 skips the multiply; border cells scale both
                                // the offset and funci by their factor.
                                if (damp[p1] == 1.0f)
                                {
                                    v = func[p1] - val;
                                    dv = funci[p1];
                                }
                                else
                                {
                                    v = (func[p1] - val) * damp[p1];
                                    dv = funci[p1] * damp[p1];
                                }

                                // Rotates (v, dv) by (cs, sn) and stores the result around the
                                // average; because it writes in place, later cells in the sweep
                                // read their neighbours' new values.
                                func[p1] = val + v * cs - dv * sn;
                                funci[p1] = dv * cs + v * sn;

                                p1 += endsign;
                            }
                        }
                        t += l;
                        setSource(t);
                    }
                }
            }
            catch (Exception arg)
            {
                Debug.Log(arg.Message);
            }
        }


        //设置波源
        void setSource(double t)
        {
            if (sourceCount > 0)
            {
                // The phase grows linearly with time since freqTimeZero, scaled by freqBar and
                // freqMult; v2 is set equal to v.
                double v = freqBar * (t - freqTimeZero) * freqMult;
                double v2 = v;
                bool square = false;
                double sin1 = 0, sin2 = 0;
                if (sourceWaveform == SourceWaveType.SWF_SIN)
                {
                    sin1 = Mathf.Cos((float)v);
                    // Two or more sources (four with plane sources) give odd-indexed sources sin2;
                    // otherwise, when sourceFreqCount is 2, sin1 becomes the average of two
                    // cosines.
                    if (sourceCount >= (sourcePlane ? 4 : 2))
                        sin2 = Mathf.Cos((float)v2);
                    else if (sourceFreqCount == 2)
                        sin1 = (sin1 + Mathf.Cos((float)v2)) * .5f;
                }
                int i;
                for (i = 0; i != sourceCount; i++)
                {
                    if (i % 2 == 0)
                        sources[i].v = (float)sin1;
                    else
                        sources[i].v = (float)sin2;
                }

                // Each source cell is forced to its value with funci 0, overriding the update.
                for (i = 0; i != sourceCount; i++)
                {
                    OscSource os = sources[i];
                    func[os.x + gw * os.y] = os.v;
                    funci[os.x + gw * os.y] = 0;
                }

                // With brightnessBar 655 this is exp(1.55), about 4.71, the factor draw2dView
                // applies before clipping.
                brightMult = Mathf.Exp(brightnessBar / 100f - 5);
            }

            // Runs after every pass, even with no sources.
            draw2dView();
        }



        /// <summary>
        /// Maps each visible cell to a block of pixels. With window and buffer both 290 a cell is
        /// one pixel, and with a 580-pixel buffer it fills 2 by 2.
        /// </summary>
        void draw2dView()
        {
            int offset = 0, x, y;
            Color color = Color.black;

            for (y = 0; y != windowHeight; y++)
            {
                offset = winSize_width * (y * winSize_height / windowHeight);
                int symm = (y + windowOffsetY);
                int p = symm * gw + windowOffsetX;
                int lasty = (y) * winSize_height / windowHeight;
                int newy = (y + 1) * winSize_height / windowHeight;
                for (x = 0; x != windowWidth; p++, x++)
                {
                    int c = x * winSize_width / windowWidth;
                    int newx = (x + 1) * winSize_width / windowWidth;
                    int symmx = x + windowOffsetX;

                    // calculate colors for two-sided view
                    double v = func[p] * brightMult;
                    // Clipping to -1..1 keeps the colour weights between 0 and 1.
                    if (v < -1) v = -1;
                    if (v > 1) v = 1;
                    if (walls[p])
                    {
                        // wall
                        color = wallColor;
                    }
                    else if (v < 0)
                    {
                        // Blends in two directions: the field magnitude mixes the signed colour
                        // with zeroColor, and the scaled medium mixes plain colours with medium
                        // colours. At v -1 in medium 0 the result is negColor.
                        double x1 = -v;
                        double x2 = 1 - x1;
                        double m1 = medium[p] * 0.003921414846476609;
                        double m2 = 1 - m1;
                        double m11 = x1 * m2;
                        double m21 = x2 * m2;
                        double m12 = x1 * m1;
                        double m22 = x2 * m1;
                        color.r = (float)(negColor.r * m11 + zeroColor.r * m21 + negMedColor.r * m12 + medColor.r * m22);
                        color.g = (float)(negColor.g * m11 + zeroColor.g * m21 + negMedColor.g * m12 + medColor.g * m22);
                        color.b = (float)(negColor.b * m11 + zeroColor.b * m21 + negMedColor.b * m12 + medColor.b * m22);
                    }
                    else
                    {
                        // positive
                        double x1 = v;
                        double x2 = 1 - v;
                        double m1 = medium[p] * 0.003921414846476609;
                        double m2 = 1 - m1;
                        double m11 = x1 * m2;
                        double m21 = x2 * m2;
                        double m12 = x1 * m1;
                        double m22 = x2 * m1;
                        color.r = (float)(posColor.r * m11 + zeroColor.r * m21 + posMedColor.r * m12 + medColor.r * m22);
                        color.g = (float)(posColor.g * m11 + zeroColor.g * m21 + posMedColor.g * m12 + medColor.g * m22);
                        color.b = (float)(posColor.b * m11 + zeroColor.b * m21 + posMedColor.b * m12 + medColor.b * m22);
                    }

                    int i, j;
                    // Fills newx - c columns by newy - lasty rows; offset ends ready for the next
                    // cell in the same row.
                    for (i = 0; i != newx - c; i++, offset++)
                    {
                        for (j = 0; j != newy - lasty; j++)
                        {
                            pixels[offset + j * winSize_width] = color;
                        }
                    }

                }
            }
        }
    }

    /// <summary>
    /// A grid cell whose value setSource writes into func at (x, y) on every pass.
    /// </summary>
    class OscSource
    {
        public int x, y;
        public float v;
        public InterferenceData data;
        public OscSource(int xx, int yy, InterferenceData _data)
        {
            x = xx;
            y = yy;
            data = _data;
        }

        /// <summary>
        /// Grid x to a centred pixel x: with offset 20 and sizes 290, x 20 gives 145 / 290 = 0 and
        /// x 21 gives 435 / 290 = 1.
        /// </summary>
        int getScreenX()
        {
            return ((x - data.windowOffsetX) * data.winSize_width + data.winSize_width / 2) / data.windowWidth;
        }
        int getScreenY()
        {
            return ((y - data.windowOffsetY) * data.winSize_height + data.winSize_height / 2) / data.windowHeight;
        }
    }

}

// Stand-in for the cloud analysis service: section properties from its small library table, from a
// custom shape's dimensions, or as given in the section.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace AnalysisService
{
    public static class Sections
    {
        const double Inch = 0.0254, Cm = 0.01, Mm = 0.001;

        /// <summary>
        /// "country|family|shape|size" to { unit in m, A, Iz (major axis), Iy (minor axis), J }, in
        /// that unit. Published catalogue values; where a catalogue gives no torsion constant it is
        /// worked out from the plate sizes (fillets left out). The metric W sizes are the same rolled
        /// shapes as the inch ones.
        /// </summary>
        public static readonly Dictionary<string, double[]> Library = new Dictionary<string, double[]>
        {
            ["American|AISC|W shapes|W8x31"] = new[] { Inch, 9.13, 110, 37.1, 0.536 },
            ["American|AISC|W shapes|W10x33"] = new[] { Inch, 9.71, 171, 36.6, 0.583 },
            ["American|AISC|W shapes|W12x26"] = new[] { Inch, 7.65, 204, 17.3, 0.300 },
            ["American|AISC|W shapes|W14x22"] = new[] { Inch, 6.49, 199, 7.00, 0.208 },
            ["American|AISC|Square HSS|HSS4x4x1/4"] = new[] { Inch, 3.37, 7.80, 7.80, 12.8 },
            ["American|AISC|Square HSS|HSS6x6x1/4"] = new[] { Inch, 5.24, 28.6, 28.6, 45.6 },
            ["American|AISC|Rectangular HSS|HSS6x4x1/4"] = new[] { Inch, 4.30, 20.9, 11.1, 23.6 },
            ["Canadian|CISC|W shapes|W200x46"] = new[] { Inch, 9.13, 110, 37.1, 0.536 },
            ["Canadian|CISC|W shapes|W250x49"] = new[] { Inch, 9.71, 171, 36.6, 0.583 },
            ["Canadian|CISC|W shapes|W310x39"] = new[] { Inch, 7.65, 204, 17.3, 0.300 },
            ["Canadian|CISC|W shapes|W360x33"] = new[] { Inch, 6.49, 199, 7.00, 0.208 },
            ["British|BS|Universal beams|203x133x25"] = new[] { Cm, 32.0, 2340, 308, 5.96 },
            ["British|BS|Universal beams|254x146x31"] = new[] { Cm, 39.7, 4413, 448, 8.55 },
            ["British|BS|Universal beams|305x165x40"] = new[] { Cm, 51.3, 8503, 764, 14.7 },
            ["British|BS|Universal beams|406x178x54"] = new[] { Cm, 69.0, 18720, 1022, 23.1 },
            ["European|EN|IPE beams|IPE 200"] = new[] { Cm, 28.48, 1943, 142.4, 6.98 },
            ["European|EN|IPE beams|IPE 300"] = new[] { Cm, 53.81, 8356, 603.8, 20.12 },
            ["European|EN|HE beams|HEA 200"] = new[] { Cm, 53.83, 3692, 1336, 20.98 },
            ["European|EN|HE beams|HEB 200"] = new[] { Cm, 78.08, 5696, 2003, 59.28 },
            ["Australian|AS|Universal beams|200UB25.4"] = new[] { Mm, 3230, 23.6e6, 3.06e6, 62.7e3 },
            ["Australian|AS|Universal beams|250UB31.4"] = new[] { Mm, 4010, 44.5e6, 4.47e6, 89.3e3 },
            ["Australian|AS|Universal beams|310UB40.4"] = new[] { Mm, 5210, 86.4e6, 7.65e6, 157e3 },
            ["Indian|IS|Medium weight beams|ISMB 200"] = new[] { Mm, 3233, 22.354e6, 1.500e6, PlateJ(200, 100, 5.7, 10.8) },
            ["Indian|IS|Medium weight beams|ISMB 250"] = new[] { Mm, 4755, 51.316e6, 3.345e6, PlateJ(250, 125, 6.9, 12.5) },
            ["Indian|IS|Medium weight beams|ISMB 300"] = new[] { Mm, 5626, 86.036e6, 4.539e6, PlateJ(300, 140, 7.5, 12.4) },
            ["China|GB|Hot rolled I beams|I20a"] = new[] { Mm, 3550, 23.70e6, 1.58e6, PlateJ(200, 100, 7.0, 11.4) },
            ["China|GB|Hot rolled I beams|I25a"] = new[] { Mm, 4850, 50.20e6, 2.80e6, PlateJ(250, 116, 8.0, 13.0) },
        };

        static double PlateJ(double h, double b, double tw, double tf) => (2 * b * tf * tf * tf + (h - 2 * tf) * tw * tw * tw) / 3;

        /// <summary>
        /// { A, Iy, Iz, J } in m2 and m4. sectionUnit is the model's section length unit in m.
        /// </summary>
        public static double[] Properties(string id, JObject section, double sectionUnit)
        {
            double[] p;
            double unit = sectionUnit;
            if (Solver.Num(section["area"]) > 0)
                p = new[] { Solver.Num(section["area"]), Solver.Num(section["Iy"]), Solver.Num(section["Iz"]), Solver.Num(section["J"]) };
            else if (section["custom_shape"] is JObject custom)
                p = Custom((string)custom["shape"], custom["dimensions"] as JObject ?? new JObject());
            else if (section["load_section"] is JArray path)
            {
                string key = string.Join("|", path.Select(t => (string)t));
                if (!Library.TryGetValue(key, out double[] row))
                    throw new InvalidOperationException($"Section {id}: '{key}' is not in this stand-in's section table.");
                unit = row[0];
                p = new[] { row[1], row[3], row[2], row[4] };
            }
            else
                throw new InvalidOperationException($"Section {id} has no properties, library path or custom shape.");
            if (!(p[0] > 0))
                throw new InvalidOperationException($"Section {id} has no area.");
            return new[] { p[0] * unit * unit, p[1] * Math.Pow(unit, 4), p[2] * Math.Pow(unit, 4), p[3] * Math.Pow(unit, 4) };
        }

        /// <summary>
        /// { A, Iy, Iz, J } of a custom shape. h is the depth along local y, widths run along local z.
        /// Angles use their geometric axes, not their principal axes; fillets are left out.
        /// </summary>
        static double[] Custom(string shape, JObject d)
        {
            double D(string key) => Solver.Num(d[key]);
            double h = D("h"), hw = h - D("TFt") - D("BFt");
            switch (shape)
            {
                case "rectangle": return Composite(new[] { 0, 0, D("b"), h });
                case "ibeam": return Composite(new[] { -D("TFw") / 2, h - D("TFt"), D("TFw"), D("TFt") }, new[] { -D("BFw") / 2, 0, D("BFw"), D("BFt") }, new[] { -D("Wt") / 2, D("BFt"), D("Wt"), hw });
                case "channel": return Composite(new[] { 0, h - D("TFt"), D("TFw"), D("TFt") }, new[] { 0, 0, D("BFw"), D("BFt") }, new[] { 0, D("BFt"), D("Wt"), hw });
                case "tbeam": return Composite(new[] { -D("TFw") / 2, h - D("TFt"), D("TFw"), D("TFt") }, new[] { -D("Wt") / 2, 0, D("Wt"), h - D("TFt") });
                case "angle": return Composite(new[] { 0, 0, D("BFw"), D("BFt") }, new[] { 0, D("BFt"), D("LFt"), h - D("BFt") });
                case "circle":
                case "hollow circle":
                    double o = D("D"), i = shape == "circle" ? 0 : o - 2 * D("t"), I = Math.PI * (Math.Pow(o, 4) - Math.Pow(i, 4)) / 64;
                    return new[] { Math.PI * (o * o - i * i) / 4, I, I, 2 * I };
                case "hollow rectangle":
                    double b = D("b"), t = D("t"), tb = D("tb"), bi = b - 2 * t, hi = h - 2 * tb;
                    double Am = (b - t) * (h - tb);
                    return new[] { b * h - bi * hi, (h * b * b * b - hi * bi * bi * bi) / 12, (b * h * h * h - bi * hi * hi * hi) / 12,
                        4 * Am * Am / (2 * (b - t) / tb + 2 * (h - tb) / t) };
                default: throw new InvalidOperationException($"Custom shape '{shape}' is not known to this stand-in.");
            }
        }

        /// <summary>
        /// { A, Iy, Iz, J } of rectangles { x, y, width along z, height along y }: second moments about
        /// the centroid, J as the sum of each rectangle's own torsion constant.
        /// </summary>
        static double[] Composite(params double[][] rects)
        {
            double A = rects.Sum(r => r[2] * r[3]);
            double cz = rects.Sum(r => r[2] * r[3] * (r[0] + r[2] / 2)) / A, cy = rects.Sum(r => r[2] * r[3] * (r[1] + r[3] / 2)) / A;
            double Iy = rects.Sum(r => r[3] * Math.Pow(r[2], 3) / 12 + r[2] * r[3] * Math.Pow(r[0] + r[2] / 2 - cz, 2));
            double Iz = rects.Sum(r => r[2] * Math.Pow(r[3], 3) / 12 + r[2] * r[3] * Math.Pow(r[1] + r[3] / 2 - cy, 2));
            double J = rects.Sum(r =>
            {
                double a = Math.Max(r[2], r[3]), c = Math.Min(r[2], r[3]);
                return a * c * c * c * (1.0 / 3 - 0.21 * c / a * (1 - Math.Pow(c / a, 4) / 12));
            });
            return new[] { A, Iy, Iz, J };
        }
    }
}

/*
 * Plain container for a cross-section: name, version, material id, shape, an untyped Aux payload,
 * and numbers such as the shear areas, Iy, Iz, J, area, width and height. Each number starts at
 * zero.
 */
namespace CalvaDor.Models
{
    public class SectionProperties
    {
        public string Name { get; set; }
        public float Version { get; set; }
        public int MaterialId { get; set; }
        public double ShearAreaY { get; set; } = 0.0;
        public double ShearAreaZ { get; set; } = 0.0;
        public object Aux { get; set; }
        public string shape { get; set; }
        public double Iy { get; set; } = 0.0;
        public double Iz { get; set; } = 0.0;
        public double J { get; set; } = 0.0;
        public double Area { get; set; } = 0.0;
        public double Width { get; set; } = 0.0;
        public double Height { get; set; } = 0.0;
    }
}

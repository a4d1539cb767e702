/*
 * Creates the parts of a structural model request and reads the reply. Most methods are extension
 * methods on dictionaries keyed by index. Each one builds a model object, stores it under the
 * dictionary's current count plus one, and returns it so the caller can set more fields. Several
 * overloads call a simpler overload and then fill in the remaining fields. The overloads that take
 * JSON text parse it with Newtonsoft's JObject. GetResponseMessage waits for a pending response
 * and searches its "functions" array by name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using CalvaDor.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CalvaDor.Extensions
{
    public static class APIExtensions
    {
        /// <summary>
        /// Gets the DescriptionAttribute text of an enum value, to deliver internal values back to SkyCiv properly.
        /// </summary>
        /// <param name="value">The enum value whose description is needed</param>
        public static string ToFriendlyString(this Enum value)
        {
            // GetType returns the concrete enum type, so GetName and GetField look in the enum the
            // value belongs to.
            Type type = value.GetType();
            string valueAsName = Enum.GetName(type, value);
            // Enum.GetName gives null for a value with no named member, such as an undefined cast
            // or a combination of flags.
            if (valueAsName == null)
                return null;

            // Each named enum member is a public static field, and any DescriptionAttribute is
            // attached to that field.
            FieldInfo fieldInfo = type.GetField(valueAsName);
            if (fieldInfo == default(FieldInfo))
                return null;

            // A member without a DescriptionAttribute returns null here instead of its name, so
            // callers must handle null.
            DescriptionAttribute attribute = Attribute.GetCustomAttribute(fieldInfo, typeof(DescriptionAttribute)) as DescriptionAttribute;
            return attribute?.Description;
        }

        // Every Add helper keys the new object by Count + 1 and gives it that Index.

        public static Node Add(this Dictionary<int, Node> nodes, double x, double y, double z)
        {
            // Unlike the other Add helpers, a null dictionary here returns null instead of
            // throwing.
            if (nodes == null)
                return null;
            // Count + 1 is unique only while the keys run 1 to n. With keys 1 and 3, Count + 1 is
            // 3, and Dictionary.Add throws ArgumentException.
            var node = new Node(nodes.Count + 1, x, y, z);
            nodes.Add(node.Index, node);
            return node;
        }

        public static Member Add(this Dictionary<int, Member> members, int nodeA, int nodeB, int sectionId = 1)
        {
            // If no section is given, sectionId is 1.
            var member = new Member { Index = members.Count + 1, NodeA = nodeA, NodeB = nodeB, SectionId = sectionId };
            members.Add(member.Index, member);
            return member;
        }

        public static Member Add(this Dictionary<int, Member> members, int nodeA, int nodeB, int sectionId, string membertype, double rotationAngle,
            string fixityA, string fixityB, string offsetAx, string offsetAy, string offsetAz, string offsetBx, string offsetBy, string offsetBz)
        {
            // The short overload assigns the index and stores the member, and then the remaining
            // fields are set on the returned object.
            var member = members.Add(nodeA, nodeB, sectionId);
            member.Membertype = membertype;
            member.RotationAngle = rotationAngle;
            member.FixityA = fixityA;
            member.FixityB = fixityB;
            member.offset_Ax = offsetAx;
            member.offset_Ay = offsetAy;
            member.offset_Az = offsetAz;
            member.offset_Bx = offsetBx;
            member.offset_By = offsetBy;
            member.offset_Bz = offsetBz;
            return member;
        }

        /// <summary>
        /// A membrane, shear or bending thickness of 0 takes the plate's thickness.
        /// </summary>
        public static Plate Add(this Dictionary<int, Plate> plates, int[] nodes, int materialId, double thickness, bool isMeshed, double rotZ, string type,
            double offset, string diaphragm, double membraneThickness, double shearThickness, double bendingThickness, string state, string[] holes)
        {
            // nodesStr joins the node ids with commas, so {1,2,3,4} becomes "1,2,3,4". With
            // thickness 0.2 and shearThickness 0, ShearThickness becomes 0.2. Null holes become an
            // empty array.
            var plate = new Plate
            {
                nodes = nodes,
                nodesStr = string.Join(",", nodes),
                MaterialId = materialId,
                Thickness = thickness,
                is_meshed = isMeshed,
                rotZ = rotZ,
                Type = type,
                Offset = offset,
                Diaphragm = diaphragm,
                MembraneThickness = membraneThickness == 0 ? thickness : membraneThickness,
                ShearThickness = shearThickness == 0 ? thickness : shearThickness,
                BendingThickness = bendingThickness == 0 ? thickness : bendingThickness,
                State = state,
                Holes = holes ?? new string[0]
            };
            // The plate gets its dictionary key here, but no Index field is assigned.
            plates.Add(plates.Count + 1, plate);
            return plate;
        }

        public static Section AddLibrarySection(this Dictionary<int, Section> sections, string name, string[] loadSection, int materialId)
        {
            var section = new Section(sections.Count + 1, name, loadSection, materialId);
            sections.Add(section.Index, section);
            return section;
        }

        /// <summary>
        /// The section is named after the size, the last part of the library path.
        /// </summary>
        public static Section AddLibrarySection(this Dictionary<int, Section> sections, string[] loadSection, int materialId)
        {
            // A path {"A","B","C"} names the section "C". Last() throws InvalidOperationException
            // on an empty array.
            return sections.AddLibrarySection(loadSection.Last(), loadSection, materialId);
        }

        public static Section AddCustomSection(this Dictionary<int, Section> sections, string[] customSection, int materialId)
        {
            // A custom section is named after its first element, and the whole array is passed on
            // as the section's load data.
            return sections.AddLibrarySection(customSection.First(), customSection, materialId);
        }

        public static Section AddCustomSection(this Dictionary<int, Section> sections, SectionProperties props)
        {
            // No library path is passed because the geometric properties are copied directly. The
            // version is stored as text.
            var section = new Section(sections.Count + 1, props.Name, null, props.MaterialId)
            {
                Version = props.Version.ToString(),
                Area = props.Area,
                Iy = props.Iy,
                Iz = props.Iz,
                J = props.J,
                Shear_Area_Y = props.ShearAreaY,
                Shear_Area_Z = props.ShearAreaZ,
                Aux = props.Aux
            };
            sections.Add(section.Index, section);
            return section;
        }

        public static Material Add(this Dictionary<int, Material> materials, string name, double density = 0, double elasticityModulus = 0,
            double poissonsRatio = 0, double yieldStrength = 0, double ultimateStrength = 0, string materialClass = "")
        {
            // The Material constructor takes the elasticity modulus before the density, which is
            // the reverse of this method's parameter order, so the arguments are reordered in this
            // call.
            var material = new Material(materials.Count + 1, name, elasticityModulus, density, poissonsRatio, yieldStrength, ultimateStrength, materialClass);
            materials.Add(material.Index, material);
            return material;
        }

        public static Support Add(this Dictionary<int, Support> supports, int node, string restraintCode,
            double tx = 0, double ty = 0, double tz = 0, double rx = 0, double ry = 0, double rz = 0)
        {
            // The six spring values default to 0, so a call with only a restraint code gives a
            // support with no spring stiffness.
            var support = new Support(supports.Count + 1, node, restraintCode, tx, ty, tz, rx, ry, rz);
            supports.Add(support.Index, support);
            return support;
        }

        public static PL Add(this Dictionary<int, PL> loads, string type, int node)
        {
            // This creates a node load with zero magnitudes in load group "LG".
            return loads.Add(type, node, 0, 0, 0, "LG");
        }

        public static PL Add(this Dictionary<int, PL> loads, string type, int member, double position)
        {
            // The double position argument makes this call resolve to the member overload below,
            // not the node overload.
            return loads.Add(type, member, position, 0, 0, 0, "LG");
        }

        public static PL Add(this Dictionary<int, PL> loads, string type, int node, double xMag, double yMag, double zMag, string loadGroup)
        {
            var load = new PL { Index = loads.Count + 1, type = type, Node = node, X_mag = xMag, Y_mag = yMag, Z_mag = zMag, load_group = loadGroup };
            loads.Add(load.Index, load);
            return load;
        }

        public static PL Add(this Dictionary<int, PL> loads, string type, int member, double position, double xMag, double yMag, double zMag, string loadGroup)
        {
            // The node overload is reused with node 0, so every member load has Node 0 along with
            // its Member and position.
            var load = loads.Add(type, 0, xMag, yMag, zMag, loadGroup);
            load.Member = member;
            load.position = position;
            return load;
        }

        public static Moment Add(this Dictionary<int, Moment> moments, string type, int member, double position, double xMag, double yMag, double zMag, string loadGroup)
        {
            // Index, type, member and position go through the constructor. Magnitudes and the load
            // group are set afterwards.
            var moment = new Moment(moments.Count + 1, type, member, position) { XMag = xMag, YMag = yMag, ZMag = zMag, LoadGroup = loadGroup };
            moments.Add(moment.Index, moment);
            return moment;
        }

        public static DL Add(this Dictionary<int, DL> loads, int member, double xMagA, double xMagB, double yMagA, double yMagB, double zMagA, double zMagB,
            double positionA, double positionB, string loadGroup, string axes)
        {
            // The distributed load sets no Index field. Its only index is the dictionary key.
            var load = new DL
            {
                Member = member,
                X_mag_A = xMagA,
                X_mag_B = xMagB,
                Y_mag_A = yMagA,
                Y_mag_B = yMagB,
                Z_mag_A = zMagA,
                Z_mag_B = zMagB,
                Position_A = positionA,
                Position_B = positionB,
                load_group = loadGroup,
                Axes = axes
            };
            loads.Add(loads.Count + 1, load);
            return load;
        }

        public static PlatePressure Add(this Dictionary<int, PlatePressure> pressures, int plateId, string axes, double xMag, double yMag, double zMag,
            string loadGroup, string pressureType, PlatePressureAttributes attributes)
        {
            // The second constructor argument is null. Plate, axes, magnitudes, group, type and
            // attributes are all set in the initializer.
            var pressure = new PlatePressure(pressures.Count + 1, null)
            {
                PlateId = plateId, Axes = axes, XMag = xMag, YMag = yMag, ZMag = zMag, LoadGroup = loadGroup, Type = pressureType, Attributes = attributes
            };
            pressures.Add(pressure.Index, pressure);
            return pressure;
        }

        public static SelfWeight Add(this Dictionary<int, SelfWeight> selfWeights, double xMag, double yMag, double zMag, string loadGroup)
        {
            // Like the plate pressure, the self-weight passes null as its second constructor
            // argument and sets magnitudes and group afterwards.
            var selfWeight = new SelfWeight(selfWeights.Count + 1, null) { XMag = xMag, YMag = yMag, ZMag = zMag, LoadGroup = loadGroup };
            selfWeights.Add(selfWeight.Index, selfWeight);
            return selfWeight;
        }

        /// <summary>
        /// The options are factors by load group; a factor whose group has a property of that name
        /// sets it.
        /// </summary>
        public static LoadCombination Add(this Dictionary<int, LoadCombination> combinations, string name, string criteria, Dictionary<string, double> options)
        {
            // GetProperty matches the key to a public property name, case-sensitively. Unknown
            // keys are skipped by the null-conditional call. A matching property whose type cannot
            // take a double makes SetValue throw, and null options throw in the foreach.
            var combination = new LoadCombination(combinations.Count + 1, name) { Criteria = criteria };
            foreach (var option in options)
                typeof(LoadCombination).GetProperty(option.Key)?.SetValue(combination, option.Value);
            combinations.Add(combination.Index, combination);
            return combination;
        }

        /// <summary>
        /// Builds a combination with any load groups: name, criteria, index and one factor per
        /// entry of the options, a JSON object such as "{ 'LG1': 1.2 }".
        /// </summary>
        public static dynamic Add(this Dictionary<int, dynamic> combinations, string name, string criteria, string options)
        {
            // Casting the ExpandoObject to IDictionary lets members be added by string key. A
            // dynamic caller can then read them as properties.
            IDictionary<string, object> combination = new ExpandoObject();
            combination["name"] = name;
            combination["criteria"] = criteria;
            combination["index"] = combinations.Count + 1;
            // For "{ 'LG1': 1.2, 'LG2': 1.5 }" the object gains LG1 = 1.2 and LG2 = 1.5. A key
            // named "name", "criteria" or "index" overwrites the value set above. A value that is
            // not a number makes ToObject<double> throw.
            foreach (var factor in JObject.Parse(options))
                combination[factor.Key] = factor.Value.ToObject<double>();
            // The key is the same Count + 1 value stored in "index" above.
            combinations.Add(combinations.Count + 1, combination);
            return combination;
        }

        /// <summary>
        /// The combination is added to the model's LoadCombinations. The method returns the model,
        /// not the new combination.
        /// </summary>
        public static dynamic AddCustomLoadCombination(ref SkyCivModelObject model, string name, string criteria, string options)
        {
            model.LoadCombinations.Add(name, criteria, options);
            return model;
        }

        /// <summary>
        /// The options are a JSON object; each value is sent as text, nested objects as their JSON.
        /// </summary>
        public static Function Add(this List<Function> functions, string functionName, string options)
        {
            // Null or empty options give an empty argument dictionary.
            var args = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(options))
                foreach (var option in JObject.Parse(options))
                    args[option.Key] = option.Value.Type == JTokenType.String ? (string)option.Value : option.Value.ToString(Formatting.None);
            return functions.Add(functionName, args);
        }

        public static Function Add(this List<Function> functions, string functionName, Dictionary<string, string> args)
        {
            // Functions are appended, so the list keeps the order of the Add calls.
            var function = new Function(functionName, args);
            functions.Add(function);
            return function;
        }

        /// <summary>
        /// The msg of the named function in the reply, whether "function" holds its name or an
        /// object with its name and msg.
        /// </summary>
        public static string GetResponseMessage(this Task<CalvaDorResponse> response, string functionName)
        {
            // Result blocks until the task finishes and throws AggregateException if the task
            // faulted. Entries are checked in array order, and the first match wins.
            foreach (JToken entry in response.Result.RespJsonObject["functions"])
            {
                JToken function = entry["function"];
                // When "function" is an object, its own "msg" is returned. When it is a plain
                // name, the sibling "msg" of the entry is returned instead.
                if (function is JObject)
                {
                    if ((string)function["name"] == functionName)
                        return (string)function["msg"];
                }
                else if ((string)function == functionName)
                    return (string)entry["msg"];
            }
            // If no entry names the function, the result is null.
            return null;
        }
    }
}

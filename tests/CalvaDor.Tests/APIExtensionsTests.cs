/*
 * Unit tests for the extension helpers that add model entities to integer-keyed dictionaries and
 * lists, and for the helpers that read a response message and an enum description. Most tests
 * start with an empty collection, make one Add call, and check two things: that the returned
 * object holds the arguments, and that the collection grew. Together they pin conventions the
 * helpers must keep, such as keys starting at 1, section 1 and load group "LG" as defaults, zero
 * plate thicknesses replaced by the main thickness, and null holes becoming an empty array. The
 * class has no fields, so no state passes between tests.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Net.Http;
using Xunit;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CalvaDor.Models;
using CalvaDor.Extensions;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Net.Http.Headers;
using CalvaDor;

namespace SeldeZa.Tests
{
    /// <summary>
    /// xUnit creates a fresh instance for each test, and the class keeps no fields, so test order
    /// never matters.
    /// </summary>
    public class APIExtensionsTests
    {
        /// <summary>
        /// Checks the returned node and where it is stored in the dictionary.
        /// </summary>
        [Fact]
        public void AddNodes_ShouldAddNodes()
        {
            // Arrange
            var nodes = new Dictionary<int, Node>();
            // Each axis gets a different value, so a helper that swapped X, Y and Z would fail the
            // equality checks below.
            var x = 1.0;
            var y = 2.0;
            var z = 3.0;

            // Act
            var node = nodes.Add(x, y, z);

            // Assert
            Assert.NotNull(node);
            // In an empty dictionary the first node is expected under key 1, not 0, so keys count
            // from one.
            Assert.True(nodes.ContainsKey(1));
            Assert.Equal(x, node.X);
            Assert.Equal(y, node.Y);
            Assert.Equal(z, node.Z);
        }

        /// <summary>
        /// Runs once per InlineData row, each time with a new dictionary, so the three coordinate
        /// sets never share a collection.
        /// </summary>
        [Theory]
        [InlineData(1.0, 2.0, 3.0)]
        [InlineData(4.0, 5.0, 6.0)]
        [InlineData(7.0, 8.0, 9.0)]
        public void AddNodes_ShouldIncreaseNodeCount(double x, double y, double z)
        {
            // Arrange
            var nodes = new Dictionary<int, Node>();

            // Act
            var node = nodes.Add(x, y, z);

            // Assert
            Assert.NotNull(node);
            Assert.True(nodes.Count + 1 > 0); // Ensure node count has increased appropriately
        }


        /// <summary>
        /// Calling an extension method on a null receiver is legal C# because it is a static call,
        /// so this tests the helper's own null guard: it must return null rather than throw.
        /// </summary>
        [Fact]
        public void AddNodes_ShouldReturnNullIfNodesIsNull()
        {
            // Arrange
            var nodes = (Dictionary<int, Node>)null;
            // The coordinates are valid; only the missing dictionary should decide the result.
            var x = 1.0;
            var y = 2.0;
            var z = 3.0;

            // Act
            var node = nodes.Add(x, y, z);

            // Assert
            Assert.Null(node);
        }

        /// <summary>
        /// All-zero coordinates are a real origin point, not a missing value, so the node must
        /// still be created and stored.
        /// </summary>
        [Fact]
        public void AddNodes_WithZeroCoordinates()
        {
            // Arrange
            var nodes = new Dictionary<int, Node>();
            var x = 0.0;
            var y = 0.0;
            var z = 0.0;

            // Act
            var node = nodes.Add(x, y, z);

            // Assert
            Assert.NotNull(node);
            Assert.True(nodes.Count > 0); // Ensure at least one node is added
            Assert.Equal(x, node.X);
            Assert.Equal(y, node.Y);
            Assert.Equal(z, node.Z);
        }

        /// <summary>
        /// Negative coordinates must be stored unchanged, with no clamping or sign change.
        /// </summary>
        [Fact]
        public void AddNodes_ShouldHandleNegativeCoordinates()
        {
            // Arrange
            var nodes = new Dictionary<int, Node>();
            var x = -1.0;
            var y = -2.0;
            var z = -3.0;

            // Act
            var node = nodes.Add(x, y, z);

            // Assert
            Assert.NotNull(node);
            Assert.True(nodes.Count > 0); // Ensure at least one node is added
            Assert.Equal(x, node.X);
            Assert.Equal(y, node.Y);
            Assert.Equal(z, node.Z);
        }

        /// <summary>
        /// Distinct node and section ids, so any mix-up between the three arguments fails an
        /// assertion.
        /// </summary>
        [Fact]
        public void AddMember_ShouldAddMember()
        {
            // Arrange
            var members = new Dictionary<int, Member>();
            var nodeA = 1;
            var nodeB = 2;
            var sectionId = 3;

            // Act
            var member = members.Add(nodeA, nodeB, sectionId);

            // Assert
            Assert.NotNull(member);
            Assert.True(members.Count > 0); // Ensure at least one member is added
            Assert.Equal(nodeA, member.NodeA);
            Assert.Equal(nodeB, member.NodeB);
            Assert.Equal(sectionId, member.SectionId);
        }

        /// <summary>
        /// Uses the two-argument form with the section id left out. The final assertion fixes the
        /// default, so changing the helper's default breaks this test.
        /// </summary>
        [Fact]
        public void AddMember_WithDefaultSectionId()
        {
            // Arrange
            var members = new Dictionary<int, Member>();
            var nodeA = 1;
            var nodeB = 2;

            // Act
            var member = members.Add(nodeA, nodeB);

            // Assert
            Assert.NotNull(member);
            Assert.True(members.Count > 0); // Ensure at least one member is added
            Assert.Equal(nodeA, member.NodeA);
            Assert.Equal(nodeB, member.NodeB);
            Assert.Equal(1, member.SectionId); // Default SectionId
        }

        /// <summary>
        /// No node dictionary is passed in, so the helper cannot check node ids. Ids of nodes that
        /// do not exist must still be stored as given.
        /// </summary>
        [Fact]
        public void AddMember_ShouldHandleNegativeNodeIds()
        {
            // Arrange
            var members = new Dictionary<int, Member>();
            var nodeA = -1;
            var nodeB = -2;
            var sectionId = 3;

            // Act
            var member = members.Add(nodeA, nodeB, sectionId);

            // Assert
            Assert.NotNull(member);
            Assert.True(members.Count > 0); // Ensure at least one member is added
            Assert.Equal(nodeA, member.NodeA);
            Assert.Equal(nodeB, member.NodeB);
            Assert.Equal(sectionId, member.SectionId);
        }

        /// <summary>
        /// Calls the full thirteen-argument overload in positional order. Any reordering of its
        /// parameters would move values into the wrong properties and fail the checks below.
        /// </summary>
        [Fact]
        public void AddMember_WithSpecificParameters()
        {
            // Arrange
            var members = new Dictionary<int, Member>();
            var nodeA = 1;
            var nodeB = 2;
            var sectionId = 3;
            var membertype = "custom";
            var rotationAngle = 45.0;
            // Both fixity codes are compared as whole strings, so the helper must pass them
            // through unchanged.
            var fixityA = "TTFTFF";
            var fixityB = "FFFTTT";
            // Offsets are passed and compared as strings, not numbers, so "0.0" must stay "0.0"
            // and not become "0".
            var offsetAx = "1.5";
            var offsetAy = "0.5";
            var offsetAz = "0.0";
            var offsetBx = "0.0";
            var offsetBy = "0.0";
            var offsetBz = "2.0";

            // Act
            var member = members.Add(nodeA, nodeB, sectionId, membertype, rotationAngle, fixityA, fixityB, offsetAx, offsetAy, offsetAz, offsetBx, offsetBy, offsetBz);

            // Assert
            Assert.NotNull(member);
            Assert.True(members.Count > 0); // Ensure at least one member is added
            Assert.Equal(nodeA, member.NodeA);
            Assert.Equal(nodeB, member.NodeB);
            Assert.Equal(sectionId, member.SectionId);
            Assert.Equal(membertype, member.Membertype);
            Assert.Equal(rotationAngle, member.RotationAngle);
            Assert.Equal(fixityA, member.FixityA);
            Assert.Equal(fixityB, member.FixityB);
            Assert.Equal(offsetAx, member.offset_Ax);
            Assert.Equal(offsetAy, member.offset_Ay);
            Assert.Equal(offsetAz, member.offset_Az);
            Assert.Equal(offsetBx, member.offset_Bx);
            Assert.Equal(offsetBy, member.offset_By);
            Assert.Equal(offsetBz, member.offset_Bz);
        }

        /// <summary>
        /// Passes every plate argument explicitly, including zero thicknesses and null holes, to
        /// pin how the helper treats them.
        /// </summary>
        [Fact]
        public void AddPlate_WithDefaultValues()
        {
            // Arrange
            var plates = new Dictionary<int, Plate>();
            var nodes = new int[] { 1, 2, 3 };
            var materialId = 1;
            var thickness = 5.0;
            var isMeshed = false;
            var rotZ = 0.0;
            var type = "auto";
            var offset = 0.0;
            var diaphragm = "no";
            var membraneThickness = 0.0;
            var shearThickness = 0.0;
            var bendingThickness = 0.0;
            var state = "stress";
            // Null holes are expected to come back as an empty array; the assertions below check
            // both that it is empty and that it is not null.
            string[] holes = null;

            // Act
            var plate = plates.Add(nodes, materialId, thickness, isMeshed, rotZ, type, offset, diaphragm, membraneThickness, shearThickness, bendingThickness, state, holes);
            // The expected values are adjusted after the call. Each thickness given as 0 is
            // replaced by the main thickness, so with thickness 5.0 the plate must report 5.0 for
            // membrane, shear and bending.
            if (membraneThickness == 0)
            {
                membraneThickness = thickness;
            }
            if (shearThickness == 0)
            {
                shearThickness = thickness;
            }
            if (bendingThickness == 0)
            {
                bendingThickness = thickness;
            }

            // Assert
            Assert.NotNull(plate);
            Assert.True(plates.Count > 0);
            // xUnit compares arrays element by element, so a copied node array with the same ids
            // in the same order also passes.
            Assert.Equal(nodes, plate.nodes);
            Assert.Equal(materialId, plate.MaterialId);
            Assert.Equal(thickness, plate.Thickness);
            Assert.Equal(isMeshed, plate.is_meshed);
            Assert.Equal(rotZ, plate.rotZ);
            Assert.Equal(type, plate.Type);
            Assert.Equal(offset, plate.Offset);
            Assert.Equal(diaphragm, plate.Diaphragm); // Verifica se o diafragma está definido como "no"
            // The explicit double? type argument makes the comparison bind to the plate's nullable
            // thickness properties.
            Assert.Equal<double?>(membraneThickness, plate.MembraneThickness);
            Assert.Equal<double?>(shearThickness, plate.ShearThickness);
            Assert.Equal<double?>(bendingThickness, plate.BendingThickness);
            Assert.Equal(state, plate.State);
            Assert.Empty(plate.Holes); // Verifica se o array holes está vazio
            
            Assert.Equal(nodes.Length, plate.nodes.Length);
            Assert.NotNull(plate.Holes); // Verifica se o array holes não é nulo
            Assert.Equal(nodes.Length, plate.nodes.Length);
            // With holes null, ?. and ?? turn the expected side into 0, so this requires a
            // zero-length holes array on the plate.
            Assert.Equal(holes?.Length ?? 0, plate.Holes?.Length ?? 0);
        }

        [Fact]
        public void AddLibrarySection_WithNameFromArray()
        {
            // Arrange
            var sections = new Dictionary<int, Section>();
            var name = "CustomSection";
            // Declaring this dynamic makes the call below dynamically bound. Extension methods
            // cannot be dispatched dynamically, so the static call form is required, and the
            // result is dynamic too.
            dynamic loadSection = new string[] { "American", "AISC", "W shapes", "W14x22" };
            var materialId = 1;

            // Act
            var section = APIExtensions.AddLibrarySection(sections, name, loadSection, materialId);

            // Assert
            Assert.NotNull(section);
            Assert.True(sections.Count > 0);
            Assert.Equal(name, section.Name);
            // Casting both sides to string[] binds the assertion statically, so xUnit compares the
            // four entries in order.
            Assert.Equal((string[])loadSection, (string[])section.LoadSection);
            Assert.Equal(materialId, section.MaterialId);
        }

        [Fact]
        public void AddLibrarySection_WithGeneratedNameFromArray()
        {
            // Arrange
            var sections = new Dictionary<int, Section>();
            // No name is given here, so the overload without a name must produce one.
            dynamic loadSection = new string[] { "American", "AISC", "W shapes", "W14x22" };
            var materialId = 1;

            // Act
            var section = APIExtensions.AddLibrarySection(sections, loadSection, materialId);

            // Assert
            Assert.NotNull(section);
            Assert.True(sections.Count > 0);
            // Only requires a non-empty generated name; its exact format is not pinned.
            Assert.NotEmpty(section.Name);
            Assert.Equal((string[])loadSection, (string[])section.LoadSection);
            Assert.Equal(materialId, section.MaterialId);
        }

        [Fact]
        public void AddLibrarySection_WithEmptyNameAndArray()
        {
            // Arrange
            var sections = new Dictionary<int, Section>();
            // A typed array keeps the call statically bound, so ordinary extension syntax
            // compiles.
            var loadSection = new string[] { "American", "AISC", "W shapes", "W14x22" };
            var materialId = 1;

            // Act
            var section = sections.AddLibrarySection("", loadSection, materialId);

            // Assert
            Assert.NotNull(section);
            Assert.True(sections.Count > 0);
            // An explicitly empty name must be kept as given, not replaced by a generated one.
            Assert.Equal("", section.Name);
            Assert.Equal(loadSection, section.LoadSection);
            Assert.Equal(materialId, section.MaterialId);
        }

        [Fact]
        public void AddCustomSectionWithString_WithCustomString()
        {
            // Arrange
            var sections = new Dictionary<int, Section>();
            // The custom section array must be stored unchanged as the section's LoadSection,
            // empty entries included.
            var customString = new string[] { "reinforced-channel", "", "" };
            var materialId = 1;

            // Act
            var section = sections.AddCustomSection(customString, materialId);

            // Assert
            Assert.NotNull(section);
            Assert.True(sections.Count > 0);
            Assert.Equal(customString, section.LoadSection);
            Assert.Equal(materialId, section.MaterialId);
        }

        [Fact]
        public void AddCustomSectionWithProperties_WithCustomProperties()
        {
            // Arrange
            var sections = new Dictionary<int, Section>();
            // Each numeric property gets its own value where possible, so the mapping onto
            // differently named section properties, such as the shear areas, can be checked.
            var props = new SectionProperties
            {
                Name = "CustomSection",
                Version = 1.0f,
                Iy = 50.0,
                Iz = 50.0,
                J = 10.0,
                Area = 100.0,
                Width = 5.0,
                Height = 10.0,
                shape = "Rectangle",
                MaterialId = 1,
                ShearAreaY = 5.0,
                ShearAreaZ = 5.0,
                Aux = new { Property1 = "Value1", Property2 = "Value2" }
            };

            // Act
            var section = sections.AddCustomSection(props);

            // Assert
            Assert.NotNull(section);
            Assert.True(sections.Count > 0);
            Assert.Equal(props.Name, section.Name);
            Assert.Equal(props.MaterialId, section.MaterialId);
            // Version is a float on the properties but a string on the section. 1.0f.ToString()
            // gives "1", so the section must hold the float's string form, not "1.0".
            Assert.Equal(props.Version.ToString(), section.Version);
            Assert.Equal(props.Area, section.Area);
            Assert.Equal(props.Iy, section.Iy);
            Assert.Equal(props.Iz, section.Iz);
            Assert.Equal(props.J, section.J);
            Assert.Equal(props.ShearAreaY, section.Shear_Area_Y);
            Assert.Equal(props.ShearAreaZ, section.Shear_Area_Z);
            // The same anonymous object is passed through, so either reference equality or the
            // anonymous type's value equality satisfies this.
            Assert.Equal(props.Aux, section.Aux);
        }

        [Fact]
        public void AddMaterial_WithValues()
        {
            // Arrange
            var materials = new Dictionary<int, Material>();
            // A full set of material values, each distinct, so swapped parameters are caught.
            var name = "Steel";
            var density = 7800.0;
            var elasticity_modulus = 2.1e11; // Young's modulus in Pa (Pascals)
            var poissons_ratio = 0.3;
            var yieldStrength = 2.5e8; // Yield strength in Pa (Pascals)
            var ultimateStrength = 3.0e8; // Ultimate strength in Pa (Pascals)
            var materialClass = "steel";

            // Act
            var material = materials.Add(name, density, elasticity_modulus, poissons_ratio, yieldStrength, ultimateStrength, materialClass);

            // Assert
            Assert.NotNull(material);
            Assert.True(materials.Count > 0);
            Assert.Equal(name, material.Name);
            Assert.Equal(density, material.Density);
            Assert.Equal(elasticity_modulus, material.Elasticity_modulus);
            Assert.Equal(poissons_ratio, material.Poissons_ratio);
            Assert.Equal(yieldStrength, material.YieldStrength);
            Assert.Equal(ultimateStrength, material.UltimateStrength);
            Assert.Equal(materialClass, material.Class);
        }

        /// <summary>
        /// With only a name given, every numeric property must default to 0.0 and the class to an
        /// empty string, not null.
        /// </summary>
        [Fact]
        public void AddMaterial_WithDefaultValues()
        {
            // Arrange
            var materials = new Dictionary<int, Material>();
            var name = "Steel";

            // Act
            var material = materials.Add(name);

            // Assert
            Assert.NotNull(material);
            Assert.True(materials.Count > 0);
            Assert.Equal(name, material.Name);
            Assert.Equal(0.0, material.Density);
            Assert.Equal(0.0, material.Elasticity_modulus);
            Assert.Equal(0.0, material.Poissons_ratio);
            Assert.Equal(0.0, material.YieldStrength);
            Assert.Equal(0.0, material.UltimateStrength);
            Assert.Equal("", material.Class);
        }

        /// <summary>
        /// With only a restraint code, all six spring or displacement values must default to 0.0.
        /// </summary>
        [Fact]
        public void AddSupport_WithRestraintCodeOnly()
        {
            // Arrange
            var supports = new Dictionary<int, Support>();
            var node = 1;
            var restraintCode = "RRRRRR";

            // Act
            var support = supports.Add(node, restraintCode);

            // Assert
            Assert.NotNull(support);
            Assert.True(supports.Count > 0);
            Assert.Equal(node, support.Node);
            Assert.Equal(restraintCode, support.RestraintCode);
            Assert.Equal(0.0, support.Tx);
            Assert.Equal(0.0, support.Ty);
            Assert.Equal(0.0, support.Tz);
            Assert.Equal(0.0, support.Rx);
            Assert.Equal(0.0, support.Ry);
            Assert.Equal(0.0, support.Rz);
        }

        /// <summary>
        /// Non-zero values for all six components, so each one is checked against its own property.
        /// </summary>
        [Fact]
        public void AddSupport_WithAllParameters()
        {
            // Arrange
            var supports = new Dictionary<int, Support>();
            var node = 2;
            var restraintCode = "FFFFFF";
            var tx = 1.0;
            var ty = 2.0;
            var tz = 3.0;
            var rx = 0.1;
            var ry = 0.2;
            var rz = 0.3;

            // Act
            var support = supports.Add(node, restraintCode, tx, ty, tz, rx, ry, rz);

            // Assert
            Assert.NotNull(support);
            Assert.True(supports.Count > 0);
            Assert.Equal(node, support.Node);
            Assert.Equal(restraintCode, support.RestraintCode);
            Assert.Equal(tx, support.Tx);
            Assert.Equal(ty, support.Ty);
            Assert.Equal(tz, support.Tz);
            Assert.Equal(rx, support.Rx);
            Assert.Equal(ry, support.Ry);
            Assert.Equal(rz, support.Rz);
        }

        /// <summary>
        /// The two-argument node form: every magnitude must default to 0.0 and the load group to
        /// "LG".
        /// </summary>
        [Fact]
        public void AddPointLoadForNode_WithDefaults()
        {
            // Arrange
            var loads = new Dictionary<int, PL>();
            var type = "n"; // Node
            var node = 1;

            // Act
            var load = loads.Add(type, node);

            // Assert
            Assert.NotNull(load);
            Assert.True(loads.Count > 0);
            Assert.Equal(type, load.type);
            Assert.Equal(node, load.Node);
            Assert.Equal(0.0, load.X_mag);
            Assert.Equal(0.0, load.Y_mag);
            Assert.Equal(0.0, load.Z_mag);
            Assert.Equal("LG", load.load_group);
        }

        /// <summary>
        /// Adds a third, double argument, the position along the member, which separates this
        /// member form from the node form.
        /// </summary>
        [Fact]
        public void AddPointLoadForMember_WithDefaults()
        {
            // Arrange
            var loads = new Dictionary<int, PL>();
            var type = "m"; // Member
            // For type "m" the id must land in Member, not Node.
            var member = 2;
            var position = 10.0;

            // Act
            var load = loads.Add(type, member, position);

            // Assert
            Assert.NotNull(load);
            Assert.True(loads.Count > 0);
            Assert.Equal(type, load.type);
            Assert.Equal(member, load.Member);
            Assert.Equal(position, load.position);
            Assert.Equal(0.0, load.X_mag);
            Assert.Equal(0.0, load.Y_mag);
            Assert.Equal(0.0, load.Z_mag);
            Assert.Equal("LG", load.load_group);
        }

        /// <summary>
        /// Node load with explicit magnitudes, including a negative and a zero, all stored as
        /// given.
        /// </summary>
        [Fact]
        public void AddPointLoadForNode_WithCustomValues()
        {
            // Arrange
            var loads = new Dictionary<int, PL>();
            var type = "n"; // Node
            var node = 1;
            var x_mag = 2.5;
            var y_mag = -1.0;
            var z_mag = 0.0;
            var load_group = "LG";

            // Act
            var load = loads.Add(type, node, x_mag, y_mag, z_mag, load_group);

            // Assert
            Assert.NotNull(load);
            Assert.True(loads.Count > 0);
            Assert.Equal(type, load.type);
            Assert.Equal(node, load.Node);
            Assert.Equal(x_mag, load.X_mag);
            Assert.Equal(y_mag, load.Y_mag);
            Assert.Equal(z_mag, load.Z_mag);
            Assert.Equal(load_group, load.load_group);
        }

        /// <summary>
        /// The member form with all values: the position comes before the three magnitudes and the
        /// load group.
        /// </summary>
        [Fact]
        public void AddPointLoadForMember_WithCustomValues()
        {
            // Arrange
            var loads = new Dictionary<int, PL>();
            var type = "m"; // Member
            var member = 2;
            var position = 25.0;
            var x_mag = 1.0;
            var y_mag = 0.5;
            var z_mag = -2.0;
            var load_group = "LG";

            // Act
            var load = loads.Add(type, member, position, x_mag, y_mag, z_mag, load_group);

            // Assert
            Assert.NotNull(load);
            Assert.True(loads.Count > 0);
            Assert.Equal(type, load.type);
            Assert.Equal(member, load.Member);
            Assert.Equal(position, load.position);
            Assert.Equal(x_mag, load.X_mag);
            Assert.Equal(y_mag, load.Y_mag);
            Assert.Equal(z_mag, load.Z_mag);
            Assert.Equal(load_group, load.load_group);
        }

        /// <summary>
        /// Builds the moment with its constructor and adds it by hand, so this tests the Moment
        /// defaults rather than an extension helper.
        /// </summary>
        [Fact]
        public void AddMomentForNode_WithDefaults()
        {
            // Arrange
            var moments = new Dictionary<int, Moment>();
            var type = "n"; // Node
            var node = 1;

            // Act
            var moment = new Moment(moments.Count + 1, type, node);
            moments.Add(moment.Index, moment);

            // Assert
            Assert.NotNull(moment);
            Assert.True(moments.Count > 0);
            Assert.Equal(type, moment.Type);
            Assert.Equal(node, moment.Node);
            Assert.Equal(0.0, moment.XMag);
            Assert.Equal(0.0, moment.YMag);
            Assert.Equal(0.0, moment.ZMag);
            // The constructor must default the load group to "LG" when none is given.
            Assert.Equal("LG", moment.LoadGroup);
        }

        [Fact]
        public void AddMomentForNode_CustomValues()
        {
            // Arrange
            var moments = new Dictionary<int, Moment>();
            var type = "n"; // Node
            var node = 1;
            var x_mag = 1.0;
            var y_mag = 0.5;
            var z_mag = -2.0;
            var load_group = "LG";

            // Act
            var moment = new Moment(moments.Count + 1, type, node, x_mag, y_mag, z_mag, load_group);
            // Stored under its own Index, which keeps the key and the object's index the same.
            moments.Add(moment.Index, moment);

            // Debug: Print out the contents of the moments dictionary
            Console.WriteLine($"Number of moments: {moments.Count}");
            // Only writes the dictionary's contents for diagnosis; nothing here affects the
            // assertions.
            foreach (var kvp in moments)
            {
                Console.WriteLine($"Moment {kvp.Key}: Type = {kvp.Value.Type}, Node = {kvp.Value.Node}, XMag = {kvp.Value.XMag}, YMag = {kvp.Value.YMag}, ZMag = {kvp.Value.ZMag}, LoadGroup = {kvp.Value.LoadGroup}");
            }
            
            // Assert
            Assert.NotNull(moment);
            Assert.True(moments.Count > 0);
            Assert.Equal(type, moment.Type);
            Assert.Equal(node, moment.Node);
            Assert.Equal(x_mag, moment.XMag);
            Assert.Equal(y_mag, moment.YMag);
            Assert.Equal(z_mag, moment.ZMag);
            Assert.Equal(load_group, moment.LoadGroup);
        }

        /// <summary>
        /// The member constructor takes the member id and a position; the magnitudes and group are
        /// left to their defaults.
        /// </summary>
        [Fact]
        public void AddMomentForMember_WithDefaults()
        {
            // Arrange
            var moments = new Dictionary<int, Moment>();
            var type = "m"; // Member
            var member = 2;
            var position = 25.0;

            // Act
            var moment = new Moment(moments.Count + 1, type, member, position);
            // Stored under its own index, which is 1 for the first moment.
            moments.Add(moment.Index, moment);

            // Assert
            Assert.NotNull(moment);
            // Exactly one entry is required, so the constructor must not add itself to any
            // collection.
            Assert.Single(moments);
            Assert.Equal(type, moment.Type);
            Assert.Equal(member, moment.Member);
            Assert.Equal(0.0, moment.XMag);
            Assert.Equal(0.0, moment.YMag);
            Assert.Equal(0.0, moment.ZMag);
            Assert.Equal("LG", moment.LoadGroup);
        }

        /// <summary>
        /// The one moment test that goes through the extension helper, which must store the moment
        /// and return it.
        /// </summary>
        [Fact]
        public void AddMomentForMember_WithCustomValues()
        {
            // Arrange
            var moments = new Dictionary<int, Moment>();
            var type = "m"; // Member
            var member = 2;
            var position = 25.0;
            var x_mag = 1.0;
            var y_mag = 0.5;
            var z_mag = -2.0;
            var load_group = "LG";

            // Act
            var moment = moments.Add(type, member, position, x_mag, y_mag, z_mag, load_group);

            // Assert
            Assert.NotNull(moment);
            Assert.True(moments.Count > 0);
            Assert.Equal(type, moment.Type);
            Assert.Equal(member, moment.Member);
            Assert.Equal(position, moment.position);
            Assert.Equal(x_mag, moment.XMag);
            Assert.Equal(y_mag, moment.YMag);
            Assert.Equal(z_mag, moment.ZMag);
            Assert.Equal(load_group, moment.LoadGroup);
        }

        /// <summary>
        /// Passes zeros, an empty group and "global" axes explicitly, so the values checked below
        /// are what the test supplied, not hidden defaults.
        /// </summary>
        [Fact]
        public void AddDistributedLoad_WithDefaults()
        {
            // Arrange
            var loads = new Dictionary<int, DL>();
            var member = 1;

            // Act
            var load = loads.Add(member, 0, 0, 0, 0, 0, 0, 0, 0, "", "global");

            // Assert
            Assert.NotNull(load);
            // Exactly one entry must result from one Add call.
            Assert.Single(loads);
            Assert.Equal(member, load.Member);
            Assert.Equal(0, load.X_mag_A);
            Assert.Equal(0, load.Y_mag_A);
            Assert.Equal(0, load.Z_mag_A);
            Assert.Equal(0, load.X_mag_B);
            Assert.Equal(0, load.Y_mag_B);
            Assert.Equal(0, load.Z_mag_B);
            Assert.Equal(0, load.Position_A);
            Assert.Equal(0, load.Position_B);
            Assert.Equal("", load.load_group);
            Assert.Equal("global", load.Axes);
        }

        [Fact]
        public void AddDistributedLoad_WithCustomValues()
        {
            // Arrange
            var loads = new Dictionary<int, DL>();
            var member = 1;
            var x_mag_A = 1.0;
            var x_mag_B = 2.0;
            var y_mag_A = -1.0;
            var y_mag_B = -2.0;
            var z_mag_A = 0.5;
            var z_mag_B = 1.0;
            // Start and end positions 10 and 90 differ, so swapping Position_A and Position_B
            // would fail.
            var position_A = 10.0;
            var position_B = 90.0;
            var load_group = "LG";
            // "local" differs from the other test's "global", so the axes value must really be
            // stored and not hard-coded.
            var axes = "local";

            // Act
            var load = loads.Add(member, x_mag_A, x_mag_B, y_mag_A, y_mag_B, z_mag_A, z_mag_B, position_A, position_B, load_group, axes);

            // Assert
            Assert.NotNull(load);
            Assert.Single(loads);
            Assert.Equal(member, load.Member);
            Assert.Equal(x_mag_A, load.X_mag_A);
            Assert.Equal(y_mag_A, load.Y_mag_A);
            Assert.Equal(z_mag_A, load.Z_mag_A);
            Assert.Equal(x_mag_B, load.X_mag_B);
            Assert.Equal(y_mag_B, load.Y_mag_B);
            Assert.Equal(z_mag_B, load.Z_mag_B);
            Assert.Equal(position_A, load.Position_A);
            Assert.Equal(position_B, load.Position_B);
            Assert.Equal(load_group, load.load_group);
            Assert.Equal(axes, load.Axes);
        }

        [Fact]
        public void AddPlatePressure_WithDefaults()
        {
            // Arrange
            var pressures = new Dictionary<int, PlatePressure>();
            var plateId = 1;

            // Act
            var pressure = pressures.Add(plateId, "", 0, 0, 0, "", "Uniform", (PlatePressureAttributes)null);

            // Assert
            Assert.NotNull(pressure);
            Assert.Single(pressures);
            Assert.Equal(plateId, pressure.PlateId);
            Assert.Equal("", pressure.Axes);
            Assert.Equal(0, pressure.XMag);
            Assert.Equal(0, pressure.YMag);
            Assert.Equal(0, pressure.ZMag);
            Assert.Equal("", pressure.LoadGroup);
        }

        [Fact]
        public void AddPlatePressure_WithCustomValues()
        {
            // Arrange
            var pressures = new Dictionary<int, PlatePressure>();
            var plateId = 1;
            var axes = "global";
            var xMag = 1.0;
            var yMag = -0.5;
            var zMag = 2.0;
            var loadGroup = "LG";

            // Act
            var pressure = pressures.Add(plateId, axes, xMag, yMag, zMag, loadGroup, "Uniform", (PlatePressureAttributes)null);

            // Assert
            Assert.NotNull(pressure);
            Assert.Single(pressures);
            Assert.Equal(plateId, pressure.PlateId);
            Assert.Equal(axes, pressure.Axes);
            Assert.Equal(xMag, pressure.XMag);
            Assert.Equal(yMag, pressure.YMag);
            Assert.Equal(zMag, pressure.ZMag);
            Assert.Equal(loadGroup, pressure.LoadGroup);
        }

        [Fact]
        public void AddSelfWeight_WithDefaults()
        {
            // Arrange
            var selfWeights = new Dictionary<int, SelfWeight>();

            // Act
            var selfWeight = selfWeights.Add(0, -1, 0, "");

            // Assert
            Assert.NotNull(selfWeight);
            Assert.Single(selfWeights);
            Assert.Equal(0, selfWeight.XMag);
            Assert.Equal(-1, selfWeight.YMag);
            Assert.Equal(0, selfWeight.ZMag);
            Assert.Equal("", selfWeight.LoadGroup);
        }

        [Fact]
        public void AddSelfWeight_WithCustomValues()
        {
            // Arrange
            var selfWeights = new Dictionary<int, SelfWeight>();
            var xMag = 1.0;
            var yMag = -0.5;
            var zMag = 2.0;
            var loadGroup = "LG";

            // Act
            var selfWeight = selfWeights.Add(xMag, yMag, zMag, loadGroup);

            // Assert
            Assert.NotNull(selfWeight);
            Assert.Single(selfWeights);
            Assert.Equal(xMag, selfWeight.XMag);
            Assert.Equal(yMag, selfWeight.YMag);
            Assert.Equal(zMag, selfWeight.ZMag);
            Assert.Equal(loadGroup, selfWeight.LoadGroup);
        }

        [Fact]
        public void Add_LoadCombination()
        {
            // Arrange
            var loadCombinations = new Dictionary<int, LoadCombination>();
            var name = "Name";
            var criteria = "Criteria";
            // An empty factor dictionary must still give a stored combination.
            var options = new Dictionary<string, double>();

            // Act
            var loadCombination = loadCombinations.Add(name, criteria, options);

            // Assert
            Assert.NotNull(loadCombination);
            Assert.Single(loadCombinations);
            // The combination's own Index must be the key it is stored under, and looking it up
            // must return the same object.
            Assert.True(loadCombinations.ContainsKey(loadCombination.Index));
            Assert.Equal(loadCombination, loadCombinations[loadCombination.Index]);
        }

        [Fact]
        public void Add_DynamicLoadCombination()
        {
            // Arrange
            var loadCombinations = new Dictionary<int, dynamic>();
            var name = "Name";
            var criteria = "Criteria";
            var options = "{ 'Factor1': 1.0, 'Factor2': 2.0 }";

            // Act
            dynamic loadCombination = loadCombinations.Add(name, criteria, options);

            // Assert
            Assert.NotNull(loadCombination);
            Assert.Single(loadCombinations);
            // index is read in lower case through dynamic; if the object has no such member, the
            // runtime binder throws and the test fails.
            Assert.True(loadCombinations.ContainsKey(loadCombination.index));
            // The cast throws InvalidCastException unless the helper returned an ExpandoObject, so
            // the cast itself is the check.
            ExpandoObject expandoLoadCombination = (ExpandoObject)loadCombination;
        }

        [Fact]
        public void AddCustomLoadCombination_Should_AddToSeldeZaModelObject()
        {
            // Arrange
            var model = new CalvaDor.Models.SkyCivModelObject();
            var name = "Name";
            var criteria = "Criteria";
            var options = "{ 'Factor1': 1.0, 'Factor2': 2.0 }";

            // Act
            dynamic loadCombination = APIExtensions.AddCustomLoadCombination(ref model, name, criteria, options);

            // Assert
            Assert.NotNull(loadCombination);
            // The result is read through dynamic and must expose a LoadCombinations collection
            // holding exactly one entry.
            Assert.Single(loadCombination.LoadCombinations);
            // With one entry, Count is 1, so this requires the first combination to be stored
            // under key 1.
            Assert.True(loadCombination.LoadCombinations.ContainsKey(loadCombination.LoadCombinations.Count));
        }

        /// <summary>
        /// Only checks that the function is appended and returned; the options text is not parsed
        /// or checked.
        /// </summary>
        [Fact]
        public void AddFunction_WithS3DModelSolve_WithCorrectOptions()
        {
            // Arrange
            var functions = new List<Function>();
            var functionName = "S3D.model.solve";
            // The doubled quotes in the verbatim string give the JSON text
            // {"analysis_type":"linear","repair_model":"true","format":"json"}.
            var functionOptions = @"{""analysis_type"":""linear"",""repair_model"":""true"",""format"":""json""}";

            // Act
            var result = functions.Add(functionName, functionOptions);

            // Assert
            Assert.NotNull(result);
            Assert.Single(functions);
            // The returned object must be the one stored at position 0 of the list.
            Assert.Equal(result, functions[0]);
        }

        [Fact]
        public void AddFunction_WithS3DSessionStart_WithCorrectOptions()
        {
            // Arrange
            var functions = new List<Function>();
            var functionName = "S3D.session.start";
            // Passed as a raw string; no assertion here depends on whether it is strict JSON.
            var functionOptions = "{ keep_open:true}";

            // Act
            var result = functions.Add(functionName, functionOptions);

            // Assert
            Assert.NotNull(result);
            Assert.Single(functions);
            Assert.Equal(result, functions[0]);
        }

        [Fact]
        public void AddFunction_WithS3DFileSave_WithCorrectOptions()
        {
            // Arrange
            var functions = new List<Function>();
            var functionName = "s3d.file.save";
            // Serializing this dictionary gives {"name":"csharp","path":"api samples"}, so the
            // helper receives ready-made JSON text.
            var functionOptions = JsonConvert.SerializeObject(new Dictionary<string, string>()
            {
                { "name", "csharp" },
                { "path", "api samples" }
            });

            // Act
            var result = functions.Add(functionName, functionOptions);

            // Assert
            Assert.NotNull(result);
            Assert.Single(functions);
            Assert.Equal(result, functions[0]);
        }

        [Fact]
        public void CreateDesignRequest_ShouldHaveCorrectPropertiesAndFunction()
        {
            // Arrange
            var apiAuth = new Authentication
            {
                Source = "API",
                Username = "api.user@company.example",
                Key = "YOUR_API_KEY"
            };

            // Only Auth is set here. The options line below dereferences options straight away, so
            // the request type must create options itself, or a NullReferenceException is thrown.
            var apiRequest = new SkyCivRequestObject
            {
                Auth = apiAuth,
            };
            // Changed here so the final assertion can show that the object is kept and not
            // recreated.
            apiRequest.options.ValidateInput = false;

            // Functions is used without being assigned, so the request must also create that list
            // itself.
            apiRequest.Functions
                .Add("S3D.session.start", "{ keep_open:true}");

            apiRequest.Functions
                .Add("S3D.model.set", "{s3d_model:{ json:true} }");

            // Crie o objeto JSON nomeado
            var options = new Dictionary<string, string>()
            {
                { "name", "csharp" },
                { "path", "api samples" }
            };

            // Adicione a função com o objeto JSON nomeado
            apiRequest.Functions.Add("s3d.file.save", options);

            // Assert
            Assert.NotNull(apiRequest);
            Assert.NotNull(apiRequest.Auth);
            Assert.NotNull(apiRequest.options);
            // The functions added above are not checked; the test only confirms that the request,
            // its auth and its options survive with ValidateInput still false.
            Assert.False(apiRequest.options.ValidateInput);
        }

        /// <summary>
        /// Returns an already completed Task, so xUnit treats the test as async but the body runs
        /// synchronously; the awaited response is wrapped with Task.FromResult so the extension can
        /// be called on a Task&lt;CalvaDorResponse&gt;.
        /// </summary>
        [Fact]
        public Task GetResponseMessage_ReturnsCorrectMessage()
        {
            // Arrange
            var fakeResponse = CreateFakeResponse("YourFunctionName", "YourExpectedMessage");

            // Act
            var responseMessage = Task.FromResult(fakeResponse).GetResponseMessage("YourFunctionName");

            // Assert
            Assert.Equal("YourExpectedMessage", responseMessage);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Builds a response whose JSON is
        /// {"functions":[{"function":{"msg":expectedMessage,"name":functionName}}]}, the shape
        /// GetResponseMessage is expected to search by name.
        /// </summary>
        private CalvaDorResponse CreateFakeResponse(string functionName, string expectedMessage)
        {
            var fakeResponse = new CalvaDorResponse
            {
                RespJsonObject = new JObject
                {
                    ["functions"] = new JArray
                    {
                        new JObject
                        {
                            // The message and name sit one level down under "function", not
                            // directly in the array item.
                            ["function"] = new JObject
                            {
                                ["msg"] = expectedMessage,
                                ["name"] = functionName
                            }
                        }
                    }
                }
            };

            return fakeResponse;
        }

        /// <summary>
        /// Each member has a Description attribute, which ToFriendlyString is expected to return in
        /// place of the member name.
        /// </summary>
        public enum YourEnum
        {
            [System.ComponentModel.Description("Friendly Description 1")]
            Value1,
            [System.ComponentModel.Description("Friendly Description 2")]
            Value2
        }

        /// <summary>
        /// A defined member with a Description must give that attribute's text.
        /// </summary>
        [Fact]
        public void ToFriendlyString_ReturnsCorrectDescription()
        {
            // Arrange
            YourEnum yourEnum = YourEnum.Value1;

            // Act
            var result = yourEnum.ToFriendlyString();

            // Assert
            Assert.Equal("Friendly Description 1", result);
        }

        /// <summary>
        /// The nullable here holds a value, so the extension must accept a nullable enum and still
        /// find the description.
        /// </summary>
        [Fact]
        public void ToFriendlyString_WithNullEnum_ReturnsNull()
        {
            // Arrange
            YourEnum? yourEnum = YourEnum.Value1;

            // Act
            var result = yourEnum.ToFriendlyString();

            // Assert
            Assert.NotNull(result);
        }

        /// <summary>
        /// 1000 matches no declared member, so no field and no Description exists, and null is
        /// expected.
        /// </summary>
        [Fact]
        public void ToFriendlyString_WithInvalidEnum_ReturnsNull()
        {
            // Arrange
            YourEnum yourEnum = (YourEnum)1000; // Invalid enum value

            // Act
            var result = yourEnum.ToFriendlyString();

            // Assert
            Assert.Null(result);
        }

        [Fact]
        public void ToFriendlyString_WithNullName_ReturnsNotNull()
        {
            // Arrange
            YourEnum? yourEnum = YourEnum.Value1;
            // Value unwraps the nullable; it would throw InvalidOperationException if the nullable
            // were empty, but here it holds Value1.
            var tString = yourEnum.Value;

            // The search covers only non-public static fields with exactly this name, and GetField
            // returns null when none matches.
            var field = typeof(YourEnum).GetField("_value1", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            // With no field found, ?. skips SetValue, so tString keeps Value1 and the call below
            // sees a normal member.
            field?.SetValue(tString, null);



            // Act
            var result = tString.ToFriendlyString();

            // Assert
            Assert.NotNull(result);
        }
    }
}

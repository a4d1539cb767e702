/*
 * Describes one support as a node id with a restraint code, or as a point or point list with a
 * code. Only Node and Restraint_code reach the JSON.
 */
using System;
using System.Net.Http;

using Rhino.Geometry;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace CalvaDor
{
    public class CalvaDorSupportObj
    {
        public CalvaDorSupportObj()
        {

        }

        public int Node { get; set; }

        [JsonIgnore]
        public Point3d Point { get; set; }

        [JsonIgnore]
        public List<Point3d> PointList { get; set; }
        public String Restraint_code { get; set; }

        /// <summary>
        /// Adds one T or F per flag in the order Rx, Ry, Rz, Tx, Ty, Tz; with only Tx, Ty and Tz
        /// true the code is FFFTTT.
        /// </summary>
        public CalvaDorSupportObj(int node, bool Rx,bool Ry,bool Rz,bool Tx,bool Ty, bool Tz)
        {
            Node = node;
            string code = "";
            code += Rx == true ? "T" : "F";
            code += Ry == true ? "T" : "F";
            code += Rz == true ? "T" : "F";
            code += Tx == true ? "T" : "F";
            code += Ty == true ? "T" : "F";
            code += Tz == true ? "T" : "F";
            Restraint_code = code;
        }

        /// <summary>
        /// Node stays 0 here and in the list constructor, and the code is kept as passed, with no
        /// check of its length or letters.
        /// </summary>
        public CalvaDorSupportObj(Point3d point, string restraintCode)
        {
            Point = point;
            Restraint_code = restraintCode;
        }

        public CalvaDorSupportObj(List<Point3d> pointList, string restraintCode)
        {
            PointList = pointList;
            Restraint_code = restraintCode;
        }

        /// <summary>
        /// Point and PointList are ignored by the serializer, so the text shows only Node and
        /// Restraint_code.
        /// </summary>
        public String ToDisplay()
        {
            return JsonConvert.SerializeObject(this);
        }

    }
}

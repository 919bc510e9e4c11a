// Stand-in for the Autodesk Navisworks API (Autodesk.Navisworks.Api.dll), written from the plug-in's calls:
// plain in-memory data that a test or host example fills in; no CAD behaviour.

using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Navisworks.Api
{
    public class GridSystem
    {
        public List<GridIntersection> Intersections { get; } = new List<GridIntersection>();

        public GridIntersection ClosestIntersection(Point3D point)
            => Intersections.OrderBy(i => Math.Pow(i.Position.X - point.X, 2) + Math.Pow(i.Position.Y - point.Y, 2)).FirstOrDefault();
    }
}

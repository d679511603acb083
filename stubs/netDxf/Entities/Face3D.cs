// Stand-in for the netDxf library (no package registry here serves it): only the members the Utility program calls.
namespace netDxf.Entities
{
    /// <summary>
    /// A 3DFACE; a triangle repeats its third vertex as the fourth.
    /// </summary>
    public class Face3D : EntityObject
    {
        public Face3D(Vector3 firstVertex, Vector3 secondVertex, Vector3 thirdVertex, Vector3 fourthVertex) : base("3DFACE")
        {
            FirstVertex = firstVertex;
            SecondVertex = secondVertex;
            ThirdVertex = thirdVertex;
            FourthVertex = fourthVertex;
        }

        public Vector3 FirstVertex { get; set; }

        public Vector3 SecondVertex { get; set; }

        public Vector3 ThirdVertex { get; set; }

        public Vector3 FourthVertex { get; set; }
    }
}

// Stand-in for Unity's Ray (UnityEngine): an origin and a unit direction.
namespace UnityEngine
{
	public struct Ray
	{
		Vector3 m_Origin;
		Vector3 m_Direction;

		public Ray(Vector3 i_Origin, Vector3 i_Direction) { m_Origin = i_Origin; m_Direction = i_Direction.normalized; }

		public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }
		public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }

		public override string ToString() => "Origin: " + m_Origin + ", Dir: " + m_Direction;
	}
}

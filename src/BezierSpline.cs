using UnityEngine;

// A chain of cubic Bezier curves: 3 control points per curve plus the first one, in the object's
// local space. t runs 0 to 1 over all curves; results are in world space.
public class BezierSpline : MonoBehaviour {

	public Vector3[] points;

	int CurveCount {
		get { return (points.Length - 1) / 3; }
	}

	public Vector3 GetPoint(float t)
	{
		int i = ToCurve(ref t);
		return transform.TransformPoint(Bezier.GetPoint(points[i], points[i + 1], points[i + 2], points[i + 3], t));
	}

	// the tangent's direction (normalized), turned and scaled with the object.
	public Vector3 GetDirection(float t)
	{
		int i = ToCurve(ref t);
		Vector3 velocity = Bezier.GetFirstDerivative(points[i], points[i + 1], points[i + 2], points[i + 3], t);
		return (transform.TransformPoint(velocity) - transform.position).normalized;
	}

	// turns the spline's t into its curve's t and returns the index of that curve's first point.
	int ToCurve(ref float t)
	{
		if (t >= 1f)
		{
			t = 1f;
			return points.Length - 4;
		}
		t = Mathf.Clamp01(t) * CurveCount;
		int curve = (int)t;
		t -= curve;
		return curve * 3;
	}
}

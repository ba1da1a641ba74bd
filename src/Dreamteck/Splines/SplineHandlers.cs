/*
 * Delegate types with no parameters, used to notify spline events.
 */
namespace Dreamteck.Splines
{
    public delegate void EmptySplineHandler();
    public delegate void SplineReachHandler();
}

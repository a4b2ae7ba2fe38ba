/*
 * Two empty marker interfaces for CPR assessments, one of them for touchscreen assessments.
 */
namespace WelmeLin.FirstAid
{
    public interface ICprAssessment
    {
    }

    public interface ICprTouchscreenAssessment
    {
    }
}

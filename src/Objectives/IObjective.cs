/*
 * An empty objective marker, plus an interface exposing progress as a percentage.
 */
namespace WelmeLin.Objectives
{
    public interface IObjective
    {
    }

    public interface IProgressObjective
    {
        float ProgressPercentage { get; }
    }
}

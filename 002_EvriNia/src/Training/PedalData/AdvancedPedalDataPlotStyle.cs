/*
 * Names the three styles in which advanced pedal data can be plotted.
 */
namespace EvriNia.Training.PedalData
{
    public enum AdvancedPedalDataPlotStyle
    {
        HeatMap,
        PedalAngle,
        Vector
    }
}

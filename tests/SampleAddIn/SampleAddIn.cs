/*
 * Sample library read by the importer tests, with exported classes and an interface that have or
 * lack a Description, one empty export name and one base type from another library.
 */
using System.ComponentModel;
using Microsoft.Dynamics.Framework.UI.Extensibility;

namespace SampleAddIn
{
    [ControlAddInExport("Sample.Chart")]
    [Description("Draws a chart")]
    public class Chart
    {
    }

    [ControlAddInExport("Sample.Gauge")]
    [Description("Shows a gauge")]
    public interface IGauge
    {
    }

    /// <summary>
    /// The empty export name keeps this class out of the importer's result.
    /// </summary>
    [ControlAddInExport("")]
    public class Gauge : IGauge
    {
    }

    [ControlAddInExport("Sample.Derived")]
    public class Derived : SampleBase.BaseControl
    {
    }
}

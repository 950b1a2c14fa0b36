// Stand-in for a third-party gauge control (outside code, not available): a plain stand-in that
// holds what the balance control sets (gauges, scales, axes, markers, annotations, brush and stroke
// elements, text) so the host or a test can read it back. It draws no gauge.
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Infragistics.UltraGauge.Resources;

namespace Infragistics.Win.UltraWinGauge
{
    /// <summary>
    /// A Windows Forms control holding gauges and annotations; it paints only its background.
    /// </summary>
    public class UltraGauge : Control
    {
        public UltraGauge()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
        }

        public Collection<Gauge> Gauges { get; } = new Collection<Gauge>();

        public Collection<Annotation> Annotations { get; } = new Collection<Annotation>();

        public SmoothingMode SmoothingMode { get; set; }
    }
}

namespace Infragistics.UltraGauge.Resources
{
    /// <summary>How bounds are measured: in percent of the control.</summary>
    public enum Measure
    {
        Percent
    }

    /// <summary>Where scale labels are drawn: above the markers.</summary>
    public enum LinearTickmarkZPosition
    {
        AboveMarkers
    }

    /// <summary>A fill.</summary>
    public abstract class BrushElement
    {
    }

    public class SolidFillBrushElement : BrushElement
    {
        public Color Color { get; set; }
    }

    public class SimpleGradientBrushElement : BrushElement
    {
        public Color StartColor { get; set; }
        public Color EndColor { get; set; }
    }

    /// <summary>An outline: its fills, colour, thickness and alignment.</summary>
    public class StrokeElement
    {
        public Collection<BrushElement> BrushElements { get; } = new Collection<BrushElement>();
        public Color Color { get; set; }
        public double Thickness { get; set; } = 1;
        public PenAlignment Alignment { get; set; }
    }

    /// <summary>A drop shadow.</summary>
    public class ShadowAppearance
    {
        public Collection<BrushElement> BrushElements { get; } = new Collection<BrushElement>();
        public int Depth { get; set; }
        public StrokeElement StrokeElement { get; set; } = new StrokeElement();
    }

    /// <summary>Text with its font and fills; FormatString is the text shown.</summary>
    public class GaugeLabel
    {
        public Collection<BrushElement> BrushElements { get; } = new Collection<BrushElement>();
        public Font Font { get; set; } = Control.DefaultFont;
        public string FormatString { get; set; } = "";
    }

    /// <summary>Labels along a scale.</summary>
    public class ScaleLabelAppearance : GaugeLabel
    {
        public double Extent { get; set; }
        public ShadowAppearance Shadow { get; } = new ShadowAppearance();
        public LinearTickmarkZPosition ZPosition { get; set; }
    }

    /// <summary>Tick marks along a scale.</summary>
    public class TickmarkAppearance
    {
        public Collection<BrushElement> BrushElements { get; } = new Collection<BrushElement>();
        public StrokeElement StrokeElement { get; } = new StrokeElement();
        public double StartExtent { get; set; }
        public double EndExtent { get; set; }
        public double StartWidth { get; set; }
        public double EndWidth { get; set; }
        /// <summary>Distance between tick marks, in axis units.</summary>
        public double Frequency { get; set; }
    }

    /// <summary>A text box drawn over the gauges.</summary>
    public abstract class Annotation
    {
        public Rectangle Bounds { get; set; }
        public Collection<BrushElement> BrushElements { get; } = new Collection<BrushElement>();
        public GaugeLabel Label { get; } = new GaugeLabel();
        public StrokeElement StrokeElement { get; } = new StrokeElement();
    }

    public class BoxAnnotation : Annotation
    {
    }

    /// <summary>One gauge in the control.</summary>
    public abstract class Gauge
    {
        public Rectangle Bounds { get; set; }
        public Measure BoundsMeasure { get; set; }
        public Collection<BrushElement> BrushElements { get; } = new Collection<BrushElement>();
        public double CornerExtent { get; set; }
        public StrokeElement StrokeElement { get; set; } = new StrokeElement();
    }

    /// <summary>A straight gauge with scales.</summary>
    public class LinearGauge : Gauge
    {
        public Collection<LinearGaugeScale> Scales { get; } = new Collection<LinearGaugeScale>();
    }

    /// <summary>A seven-segment number display; Text is what it shows.</summary>
    public class SegmentedDigitalGauge : Gauge
    {
        public int Digits { get; set; }
        public Collection<BrushElement> FontBrushElements { get; } = new Collection<BrushElement>();
        public string Text { get; set; } = "";
    }

    /// <summary>The numbers a scale spans.</summary>
    public class NumericAxis
    {
        public double StartValue { get; set; }
        public double EndValue { get; set; }
    }

    public class LinearGaugeScale
    {
        public Collection<NumericAxis> Axes { get; } = new Collection<NumericAxis>();
        public double StartExtent { get; set; }
        public double EndExtent { get; set; }
        public ScaleLabelAppearance Labels { get; } = new ScaleLabelAppearance();
        public TickmarkAppearance MajorTickmarks { get; } = new TickmarkAppearance();
        public TickmarkAppearance MinorTickmarks { get; } = new TickmarkAppearance();
        public Collection<GaugeMarker> Markers { get; } = new Collection<GaugeMarker>();
    }

    /// <summary>A marker on a scale; Value is where it points (a number or a number's text).</summary>
    public abstract class GaugeMarker
    {
        public Collection<BrushElement> BrushElements { get; } = new Collection<BrushElement>();

        /// <summary>The first fill, or null when there is none.</summary>
        public BrushElement BrushElement
        {
            get => BrushElements.Count > 0 ? BrushElements[0] : null;
            set
            {
                if (BrushElements.Count > 0)
                    BrushElements[0] = value;
                else
                    BrushElements.Add(value);
            }
        }

        public StrokeElement StrokeElement { get; } = new StrokeElement();
        public ShadowAppearance Shadow { get; } = new ShadowAppearance();
        public double Precision { get; set; }
        public object Value { get; set; }
        public double StartExtent { get; set; }
        public double EndExtent { get; set; }
        public double StartWidth { get; set; }
        public double EndWidth { get; set; }
    }

    public class LinearGaugeNeedle : GaugeMarker
    {
        public double MidExtent { get; set; }
        public double MidWidth { get; set; }
    }
}

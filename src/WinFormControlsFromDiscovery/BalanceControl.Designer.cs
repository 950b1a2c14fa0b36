using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Infragistics.UltraGauge.Resources;
using CalroVex.ThermalResources.Properties;

// ReSharper disable CheckNamespace
namespace CalroVex.MercuryCommonViewModels.WinFormControlsFromDiscovery
{
    public class BalanceControl : UserControl
    {
        private readonly LinearGauge _linearGauge;
        private readonly SegmentedDigitalGauge _segmentGauge;
        private const int TimerInterval100Ms = 100;
        private const int TimerInterval1000Ms = 1000;
        private int _timerCount;
        private double _deltaWt;
        private double _deltaStability;
        private readonly BoxAnnotation _anotBalanceState;
        private bool _newWeight;
        public double Weight
        {
            get => _weight;
            set
            {
                _newWeight = !value.Equals(_weight);
                if (double.IsNaN(_weight))
                {
                    _weight = value;
                }
                _deltaWt = value - Weight;
                _deltaStability = _deltaWt - Stability;
                _timerCount = 0;
                if (timer1.Interval == TimerInterval1000Ms)
                {
                    timer1.Interval = TimerInterval100Ms;
                }
                _weight = value;
            }
        }
        public double Stability { get; set; }
        public int TimerIntervalMs => TimerInterval100Ms;
        public int TimerEndCount => TimerInterval1000Ms / TimerIntervalMs;
        private double _weight;
        private BalanceStates _balanceState;
        public BalanceStates BalanceState
        {
            get => _balanceState;
            set
            {
                _balanceState = value;
                _anotBalanceState.Label.FormatString = GetStatusText(value);
                SetLinearGaugeMarkerColor(value);
            }
        }

        public BalanceControl()
        {
            AutoScaleMode = AutoScaleMode.None;
            InitializeComponent();
            BringToFront();
            _linearGauge = this.ultraGauge1.Gauges[0] as LinearGauge;
            _segmentGauge = this.ultraGauge1.Gauges[1] as SegmentedDigitalGauge;
            BoxAnnotation anotWeight = this.ultraGauge1.Annotations[0] as BoxAnnotation;
            if (anotWeight != null) anotWeight.Label.FormatString = Resources.Weight;
            _anotBalanceState = this.ultraGauge1.Annotations[2] as BoxAnnotation;
            timer1.Interval = TimerInterval100Ms;
            Visible = true;
            RemoveBold();
        }
        private void RemoveBold()
        {
            if (Thread.CurrentThread.CurrentUICulture.Name == "zh-CN" || Thread.CurrentThread.CurrentUICulture.Name == "ja-JP")
            {
                foreach (object obj in this.ultraGauge1.Annotations)
                {
                    BoxAnnotation annotation = obj as BoxAnnotation;
                    if (annotation != null)
                    {
                        annotation.Label.Font = new Font(annotation.Label.Font, FontStyle.Regular);
                    }
                }
            }
        }
        private void timer1_Tick(object sender, EventArgs e)
        {
            if (_newWeight)
            {
                if (double.IsInfinity(Weight))
                {
                    BalanceState = BalanceStates.Underrange;
                    ((GaugeMarker)_linearGauge.Scales[0].Markers[0]).Value = (-5).ToString("F2");
                    return;
                }
                _segmentGauge.Text = Weight.ToString("F4");
                double deltaSt = _deltaStability / TimerEndCount;
                Stability += deltaSt;
                double st = Stability * 1000 / TimerEndCount;
                if (st < -5) st = -5;
                else if (st > 5) st = 5;
                ((GaugeMarker)_linearGauge.Scales[0].Markers[0]).Value = st.ToString("F2");
                _timerCount++;
                if (_timerCount >= TimerEndCount)
                {
                    _newWeight = false;
                }
            }
            if (Visible != (timer1.Interval == TimerInterval100Ms))
            {
                _timerCount = 0;
                timer1.Interval = Visible ? TimerInterval100Ms : TimerInterval1000Ms;
            }
        }
        private void WeightCalForm_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible)
            {
                _segmentGauge.Text = Weight.ToString("F3");
                _anotBalanceState.Label.FormatString = GetStatusText(BalanceState);
                SetLinearGaugeMarkerColor(BalanceState);
            }
            _timerCount = 0;
            timer1.Interval = Visible ? TimerInterval100Ms : TimerInterval1000Ms;
        }
        private string GetStatusText(BalanceStates state)
        {
            switch (state)
            {
                case BalanceStates.Overrange:
                    return Resources.BalanceIsOverrange;
                case BalanceStates.Underrange:
                    return Resources.BalanceIsUnderRange;
                case BalanceStates.Steady:
                    return Resources.BalanceIsSteady;
                case BalanceStates.Stabilizing:
                    return Resources.BalanceIsStabilizing;
                default:
                    return state.ToString();
            }
        }
        private void SetLinearGaugeMarkerColor(BalanceStates balanceState)
        {
            GaugeMarker marker = _linearGauge.Scales[0].Markers[0];
            SimpleGradientBrushElement element = marker.BrushElement as SimpleGradientBrushElement;
            if (element != null)
            {
                if (balanceState == BalanceStates.Steady)
                {
                    element.StartColor = Color.Green;
                    element.EndColor = Color.DarkGreen;
                }
                else if (balanceState == BalanceStates.Overrange || balanceState == BalanceStates.Underrange)
                {
                    element.StartColor = Color.Red;
                    element.EndColor = Color.DarkRed;
                }
                else
                {
                    element.StartColor = Color.FromArgb(185, 217, 231);
                    element.EndColor = Color.FromArgb(135, 189, 214);
                }
            }
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            BoxAnnotation boxAnnotation1 = new BoxAnnotation();
            SolidFillBrushElement annotationFillElement1 = new SolidFillBrushElement();
            SolidFillBrushElement annotationLabelBrushElement1 = new SolidFillBrushElement();
            BoxAnnotation boxAnnotation2 = new BoxAnnotation();
            SolidFillBrushElement annotationFillElement3 = new SolidFillBrushElement();
            SolidFillBrushElement annotationLabelBrushElement3 = new SolidFillBrushElement();
            BoxAnnotation boxAnnotation3 = new BoxAnnotation();
            SolidFillBrushElement annotationFillElement2 = new SolidFillBrushElement();
            SolidFillBrushElement annotationLabelBrushElement2 = new SolidFillBrushElement();
            LinearGauge linearGauge1 = new LinearGauge();
            SimpleGradientBrushElement gaugeFillElement1 = new SimpleGradientBrushElement();
            LinearGaugeScale linearScale1 = new LinearGaugeScale();
            NumericAxis horizontalAxis1 = new NumericAxis();
            SolidFillBrushElement scaleLabelBrushElement1 = new SolidFillBrushElement();
            SolidFillBrushElement scaleLabelShadowBrushElement1 = new SolidFillBrushElement();
            SolidFillBrushElement scaleMajorTickmarkBrushElement1 = new SolidFillBrushElement();
            LinearGaugeNeedle needleMarker1 = new LinearGaugeNeedle();
            SimpleGradientBrushElement markerBrushElement1 = new SimpleGradientBrushElement();
            SolidFillBrushElement markerShadowFillElement1 = new SolidFillBrushElement();
            StrokeElement markerShadowStrokeElement1 = new StrokeElement();
            SolidFillBrushElement markerShadowStrokeBrushElement1 = new SolidFillBrushElement();
            StrokeElement gaugeStrokeElement1 = new StrokeElement();
            SimpleGradientBrushElement simpleGradientBrushElement1 = new SimpleGradientBrushElement();
            SegmentedDigitalGauge segmentedDigital1 = new SegmentedDigitalGauge();
            SimpleGradientBrushElement innerGlowBrushElement1 = new SimpleGradientBrushElement();
            SolidFillBrushElement digitForeBrushElement1 = new SolidFillBrushElement();
            StrokeElement digitForeStrokeElement1 = new StrokeElement();
            SolidFillBrushElement digitForeStrokeBrushElement1 = new SolidFillBrushElement();
            System.ComponentModel.ComponentResourceManager resources1 = new System.ComponentModel.ComponentResourceManager(typeof(BalanceControl));
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.ultraGauge1 = new Infragistics.Win.UltraWinGauge.UltraGauge();
            this.SuspendLayout();
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // boxAnnotation1
            // 
            boxAnnotation1.Bounds = new System.Drawing.Rectangle(25, 22, 248, 24);
            annotationFillElement1.Color = System.Drawing.Color.Transparent;
            boxAnnotation1.BrushElements.Add(annotationFillElement1);
            annotationLabelBrushElement1.Color = System.Drawing.Color.Black;
            boxAnnotation1.Label.BrushElements.Add(annotationLabelBrushElement1);
            boxAnnotation1.Label.Font = new System.Drawing.Font("Arial", 32F, System.Drawing.FontStyle.Bold);
            boxAnnotation1.Label.FormatString = "Weight";
            boxAnnotation1.StrokeElement.Thickness = 0D;
            // 
            // boxAnnotation2
            // 
            boxAnnotation2.Bounds = new System.Drawing.Rectangle(630, 60, 0, 0);
            annotationFillElement3.Color = System.Drawing.Color.Transparent;
            boxAnnotation2.BrushElements.Add(annotationFillElement3);
            annotationLabelBrushElement3.Color = System.Drawing.Color.Black;
            boxAnnotation2.Label.BrushElements.Add(annotationLabelBrushElement3);
            boxAnnotation2.Label.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold);
            boxAnnotation2.Label.FormatString = "mg";
            boxAnnotation2.StrokeElement.Alignment = System.Drawing.Drawing2D.PenAlignment.Right;
            // 
            // boxAnnotation3
            // 
            boxAnnotation3.Bounds = new System.Drawing.Rectangle(62, 60, 167, 0);
            annotationFillElement2.Color = System.Drawing.Color.Transparent;
            boxAnnotation3.BrushElements.Add(annotationFillElement2);
            annotationLabelBrushElement2.Color = System.Drawing.Color.Black;
            boxAnnotation3.Label.BrushElements.Add(annotationLabelBrushElement2);
            boxAnnotation3.Label.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold);
            boxAnnotation3.Label.FormatString = "Settling";
            // 
            // ultraGauge1
            // 
            this.ultraGauge1.Annotations.Add(boxAnnotation1);
            this.ultraGauge1.Annotations.Add(boxAnnotation2);
            this.ultraGauge1.Annotations.Add(boxAnnotation3);
            this.ultraGauge1.BackColor = System.Drawing.Color.Transparent;
            linearGauge1.Bounds = new System.Drawing.Rectangle(0, 0, 100, 100);
            linearGauge1.BoundsMeasure = Infragistics.UltraGauge.Resources.Measure.Percent;
            gaugeFillElement1.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(182)))), ((int)(((byte)(215)))), ((int)(((byte)(230)))));
            gaugeFillElement1.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(239)))), ((int)(((byte)(243)))), ((int)(((byte)(246)))));
            linearGauge1.BrushElements.Add(gaugeFillElement1);
            linearGauge1.CornerExtent = 6D;
            horizontalAxis1.EndValue = 5D;
            horizontalAxis1.StartValue = -5D;
            linearScale1.Axes.Add(horizontalAxis1);
            linearScale1.EndExtent = 95D;
            scaleLabelBrushElement1.Color = System.Drawing.Color.Black;
            linearScale1.Labels.BrushElements.Add(scaleLabelBrushElement1);
            linearScale1.Labels.Extent = 10D;
            linearScale1.Labels.Font = new System.Drawing.Font("Trebuchet MS", 9F);
            linearScale1.Labels.Shadow.BrushElements.Add(scaleLabelShadowBrushElement1);
            linearScale1.Labels.Shadow.Depth = 2;
            linearScale1.Labels.ZPosition = Infragistics.UltraGauge.Resources.LinearTickmarkZPosition.AboveMarkers;
            scaleMajorTickmarkBrushElement1.Color = System.Drawing.Color.White;
            linearScale1.MajorTickmarks.BrushElements.Add(scaleMajorTickmarkBrushElement1);
            linearScale1.MajorTickmarks.EndExtent = 35D;
            linearScale1.MajorTickmarks.EndWidth = 2;
            linearScale1.MajorTickmarks.StartExtent = 25D;
            linearScale1.MajorTickmarks.StartWidth = 2;
            linearScale1.MajorTickmarks.StrokeElement.Color = System.Drawing.Color.DimGray;
            markerBrushElement1.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(135)))), ((int)(((byte)(189)))), ((int)(((byte)(214)))));
            markerBrushElement1.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(185)))), ((int)(((byte)(217)))), ((int)(((byte)(231)))));
            needleMarker1.BrushElements.Add(markerBrushElement1);
            needleMarker1.EndExtent = 48D;
            needleMarker1.EndWidth = 25D;
            needleMarker1.MidExtent = 30D;
            needleMarker1.MidWidth = 34D;
            needleMarker1.Precision = 0D;
            markerShadowFillElement1.Color = System.Drawing.Color.FromArgb(((int)(((byte)(20)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            needleMarker1.Shadow.BrushElements.Add(markerShadowFillElement1);
            needleMarker1.Shadow.Depth = 3;
            markerShadowStrokeBrushElement1.Color = System.Drawing.Color.Transparent;
            markerShadowStrokeElement1.BrushElements.Add(markerShadowStrokeBrushElement1);
            needleMarker1.Shadow.StrokeElement = markerShadowStrokeElement1;
            needleMarker1.StartExtent = 42D;
            needleMarker1.StartWidth = 0D;
            needleMarker1.StrokeElement.Color = System.Drawing.Color.FromArgb(((int)(((byte)(106)))), ((int)(((byte)(154)))), ((int)(((byte)(172)))));
            needleMarker1.Value = 0D;
            linearScale1.Markers.Add(needleMarker1);
            linearScale1.MinorTickmarks.EndExtent = 30D;
            linearScale1.MinorTickmarks.Frequency = 0.2D;
            linearScale1.MinorTickmarks.StartExtent = 25D;
            linearScale1.MinorTickmarks.StrokeElement.Color = System.Drawing.Color.Black;
            linearScale1.StartExtent = 5D;
            linearGauge1.Scales.Add(linearScale1);
            simpleGradientBrushElement1.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(147)))), ((int)(((byte)(194)))), ((int)(((byte)(217)))));
            simpleGradientBrushElement1.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(182)))), ((int)(((byte)(215)))), ((int)(((byte)(230)))));
            gaugeStrokeElement1.BrushElements.Add(simpleGradientBrushElement1);
            gaugeStrokeElement1.Thickness = 5D;
            linearGauge1.StrokeElement = gaugeStrokeElement1;
            this.ultraGauge1.Gauges.Add(linearGauge1);
            segmentedDigital1.Bounds = new System.Drawing.Rectangle(40, 10, 55, 30);
            segmentedDigital1.BoundsMeasure = Infragistics.UltraGauge.Resources.Measure.Percent;
            innerGlowBrushElement1.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(242)))), ((int)(((byte)(245)))));
            innerGlowBrushElement1.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(147)))), ((int)(((byte)(194)))), ((int)(((byte)(217)))));
            segmentedDigital1.BrushElements.Add(innerGlowBrushElement1);
            segmentedDigital1.CornerExtent = 4D;
            segmentedDigital1.Digits = 8;
            digitForeBrushElement1.Color = System.Drawing.Color.Black;
            segmentedDigital1.FontBrushElements.Add(digitForeBrushElement1);
            digitForeStrokeBrushElement1.Color = System.Drawing.Color.FromArgb(((int)(((byte)(106)))), ((int)(((byte)(154)))), ((int)(((byte)(172)))));
            digitForeStrokeElement1.BrushElements.Add(digitForeStrokeBrushElement1);
            segmentedDigital1.StrokeElement = digitForeStrokeElement1;
            segmentedDigital1.Text = "154.0632";
            this.ultraGauge1.Gauges.Add(segmentedDigital1);
            resources1.ApplyResources(this.ultraGauge1, "ultraGauge1");
            this.ultraGauge1.Name = "ultraGauge1";
            this.ultraGauge1.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            // 
            // WeightCalControl
            // 
            resources1.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.ultraGauge1);
            this.Name = "WeightCalControl";
            this.VisibleChanged += new System.EventHandler(this.WeightCalForm_VisibleChanged);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.ToolTip toolTip1;
        private Infragistics.Win.UltraWinGauge.UltraGauge ultraGauge1;
        #endregion

        public enum BalanceStates
        {
            Overrange,
            Underrange,
            Stabilizing,
            Steady
        }
    }
}

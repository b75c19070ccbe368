// Stand-in for Syncfusion.SfProgressBar.XForms (Syncfusion Essential Studio for Xamarin.Forms): the step progress
// bar. SfStepProgressBar holds its StepViews as direct children (no layout is done here); each StepView
// shows its PrimaryFormattedText in a Label and has a bindable Status; StepStyle<TState> carries the marker style of
// the steps in one state.
using Xamarin.Forms;

namespace Syncfusion.XForms.ProgressBar
{
    public enum StepStatus
    {
        NotStarted,
        InProgress,
        Completed
    }

    public enum MarkerShapeType
    {
        Circle,
        Square
    }

    public enum StepContentType
    {
        None,
        Tick,
        Cross,
        Dot,
        Square,
        Circle
    }

    public enum StepTitleAlignment
    {
        Start,
        Center,
        End
    }

    public enum StepProgressBarOrientation
    {
        Horizontal,
        Vertical
    }

    public sealed class NotStartedStepState
    {
    }

    public sealed class InProgressStepState
    {
    }

    public sealed class CompletedStepState
    {
    }

    public class StepStyle<TState> : BindableObject
    {
        public static readonly BindableProperty MarkerShapeTypeProperty = Create(nameof(MarkerShapeType), MarkerShapeType.Circle);
        public static readonly BindableProperty MarkerContentTypeProperty = Create(nameof(MarkerContentType), StepContentType.None);
        public static readonly BindableProperty MarkerFillColorProperty = Create(nameof(MarkerFillColor), Color.Default);
        public static readonly BindableProperty MarkerStrokeColorProperty = Create(nameof(MarkerStrokeColor), Color.Default);
        public static readonly BindableProperty MarkerContentFillColorProperty = Create(nameof(MarkerContentFillColor), Color.Default);

        public MarkerShapeType MarkerShapeType
        {
            get => (MarkerShapeType)GetValue(MarkerShapeTypeProperty);
            set => SetValue(MarkerShapeTypeProperty, value);
        }

        public StepContentType MarkerContentType
        {
            get => (StepContentType)GetValue(MarkerContentTypeProperty);
            set => SetValue(MarkerContentTypeProperty, value);
        }

        public Color MarkerFillColor
        {
            get => (Color)GetValue(MarkerFillColorProperty);
            set => SetValue(MarkerFillColorProperty, value);
        }

        public Color MarkerStrokeColor
        {
            get => (Color)GetValue(MarkerStrokeColorProperty);
            set => SetValue(MarkerStrokeColorProperty, value);
        }

        public Color MarkerContentFillColor
        {
            get => (Color)GetValue(MarkerContentFillColorProperty);
            set => SetValue(MarkerContentFillColorProperty, value);
        }

        static BindableProperty Create<T>(string name, T defaultValue)
        {
            return BindableProperty.Create(name, typeof(T), typeof(StepStyle<TState>), defaultValue);
        }
    }

    public class StepView : ContentView
    {
        public static readonly BindableProperty StatusProperty =
            BindableProperty.Create(nameof(Status), typeof(StepStatus), typeof(StepView), StepStatus.NotStarted);

        public static readonly BindableProperty PrimaryFormattedTextProperty =
            BindableProperty.Create(nameof(PrimaryFormattedText), typeof(FormattedString), typeof(StepView),
                propertyChanged: (b, o, n) => ((StepView)b).Content = n == null ? null : new Label { FormattedText = (FormattedString)n });

        public StepStatus Status
        {
            get => (StepStatus)GetValue(StatusProperty);
            set => SetValue(StatusProperty, value);
        }

        public FormattedString PrimaryFormattedText
        {
            get => (FormattedString)GetValue(PrimaryFormattedTextProperty);
            set => SetValue(PrimaryFormattedTextProperty, value);
        }
    }

    public class SfStepProgressBar : Layout<StepView>
    {
        public static readonly BindableProperty OrientationProperty =
            BindableProperty.Create(nameof(Orientation), typeof(StepProgressBarOrientation), typeof(SfStepProgressBar), StepProgressBarOrientation.Horizontal);

        public static readonly BindableProperty TitleAlignmentProperty =
            BindableProperty.Create(nameof(TitleAlignment), typeof(StepTitleAlignment), typeof(SfStepProgressBar), StepTitleAlignment.Center);

        public StepProgressBarOrientation Orientation
        {
            get => (StepProgressBarOrientation)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        public StepTitleAlignment TitleAlignment
        {
            get => (StepTitleAlignment)GetValue(TitleAlignmentProperty);
            set => SetValue(TitleAlignmentProperty, value);
        }

        /// <summary>
        /// These styles are only stored and never applied to any step, whereas the control draws
        /// each step's marker with the style matching that step's Status.
        /// </summary>
        public StepStyle<NotStartedStepState> NotStartedStepStyle { get; set; }

        public StepStyle<InProgressStepState> InProgressStepStyle { get; set; }

        public StepStyle<CompletedStepState> CompletedStepStyle { get; set; }

        /// <summary>
        /// Empty in this stub, so step views get no position or size; the control lays its steps
        /// out along Orientation, with markers and the lines that join them.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
        }
    }
}

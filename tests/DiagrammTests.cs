/*
 * Checks the chart's computations that need no WPF types. It covers axis auto-ranging by mode,
 * thinning of curve points to each group's extremes, the zoom stack of dragged ranges, and the
 * span of a month entry. Each test builds its input inline and checks exact results.
 */
using System;
using System.Collections.Generic;
using Diagramm;
using DiagrammController;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The rules of the chart (011) and its controller (012) that compute without WPF types;
    /// Mono has no WPF, so the drawing itself is left to the build.
    /// </summary>
    public class DiagrammTests
    {
        [Fact]
        public void AutoRange_FitsTheAxisToTheDataByMode()
        {
            double Min, Max;
            // Full takes the data's minimum and maximum as they are.
            Assert.True(DiagramMath.AutoRange(AutorangeMode.Full, 2, 8, out Min, out Max));
            Assert.Equal((2.0, 8.0), (Min, Max));
            Assert.True(DiagramMath.AutoRange(AutorangeMode.ZeroBased, 2, 8, out Min, out Max));
            Assert.Equal((0.0, 8.0), (Min, Max));
            // ZeroBased widens the range to include 0 on whichever side is missing.
            Assert.True(DiagramMath.AutoRange(AutorangeMode.ZeroBased, -8, -2, out Min, out Max));
            Assert.Equal((-8.0, 0.0), (Min, Max));
            // FullSymmetric uses the largest magnitude on both sides: |−3| and 8 give ±8.
            Assert.True(DiagramMath.AutoRange(AutorangeMode.FullSymmetric, -3, 8, out Min, out Max));
            Assert.Equal((-8.0, 8.0), (Min, Max));
            // The data fill 1/1.618 of the golden-ratio axis, centred.
            Assert.True(DiagramMath.AutoRange(AutorangeMode.GoldenRatio, 0, 10, out Min, out Max));
            // The data span of 10 becomes 10 × 1.618 = 16.18, centred on 5, so roughly −3.09 to
            // 13.09.
            Assert.Equal(16.18, Max - Min, 2);
            Assert.Equal(5.0, (Min + Max) / 2, 9);
            // A flat curve still gets a span to draw on.
            Assert.True(DiagramMath.AutoRange(AutorangeMode.Full, 230, 230, out Min, out Max));
            // A range of zero width gets ±1 around the value.
            Assert.Equal((229.0, 231.0), (Min, Max));
            // Off, and no points at all, leave the axis as it is.
            Assert.False(DiagramMath.AutoRange(AutorangeMode.Off, 2, 8, out Min, out Max));
            // double.MaxValue as minimum and double.MinValue as maximum stand for no points;
            // AutoRange returns false and the caller keeps its axis.
            Assert.False(DiagramMath.AutoRange(AutorangeMode.Full, double.MaxValue, double.MinValue, out Min, out Max));
        }

        [Fact]
        public void Reduce_KeepsMinAndMaxOfEachGroupInTimeOrder()
        {
            DateTime t0 = new DateTime(2024, 3, 1);
            double[] Werte = { 1, 9, 3, 4, -5, 6, 2, 2 };
            List<CurvePoint> Punkte = new List<CurvePoint>();
            for (int i = 0; i < Werte.Length; i++)
                Punkte.Add(new CurvePoint(t0.AddMinutes(i), Werte[i], true));

            // Eight points reduced to four form two groups of four, and each group keeps its
            // minimum and maximum.
            List<CurvePoint> R = DiagramMath.Reduce(Punkte, 4);

            // From [1, 9, 3, 4] come 1 and 9; from [−5, 6, 2, 2] come −5 and 6, each pair in time
            // order.
            Assert.Equal(new double[] { 1, 9, -5, 6 }, R.ConvertAll(p => p.UY));
            // When the limit is not below the point count, the same list instance comes back.
            Assert.Same(Punkte, DiagramMath.Reduce(Punkte, 8));
        }

        [Fact]
        public void Zoom_TakesTheDraggedRangeInOrderAndGoesBackStepByStep()
        {
            Stack<ZoomRange> Stapel = new Stack<ZoomRange>();

            // The drag from 60 to 20 is put in order as 20 to 60, and the previous 0 to 100 is
            // pushed onto the stack.
            ZoomRange R1 = DiagramMath.ZoomIn(Stapel, 0, 100, 60, 20);
            ZoomRange R2 = DiagramMath.ZoomIn(Stapel, R1.Min, R1.Max, 30, 40);

            Assert.Equal((20.0, 60.0), (R1.Min, R1.Max));
            Assert.Equal((30.0, 40.0), (R2.Min, R2.Max));
            // A drag of zero width returns null and pushes nothing, so the next zoom out still
            // returns 20 to 60.
            Assert.Null(DiagramMath.ZoomIn(Stapel, 30, 40, 35, 35));
            ZoomRange Z = DiagramMath.ZoomOut(Stapel);
            Assert.Equal((20.0, 60.0), (Z.Min, Z.Max));
            Z = DiagramMath.ZoomOut(Stapel);
            Assert.Equal((0.0, 100.0), (Z.Min, Z.Max));
            // Once the stack is empty, ZoomOut returns null.
            Assert.Null(DiagramMath.ZoomOut(Stapel));
        }

        [Fact]
        public void MonatEntry_SpansTheMonthIntoTheNextYear()
        {
            MonatEntry M = new MonatEntry(12, 2023);
            // Bis is the first day of the following month, so December rolls over into January of
            // the next year.
            Assert.Equal(new DateTime(2023, 12, 1), M.Von);
            Assert.Equal(new DateTime(2024, 1, 1), M.Bis);
        }
    }
}

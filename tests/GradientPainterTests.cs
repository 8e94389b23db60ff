/*
 * For each mode, fills a red-to-blue gradient into a 100-pixel square set 10 pixels inside a
 * 120-pixel bitmap, then samples pixels along the gradient's axis through the square's middle row
 * or column.
 */
using System;
using System.Drawing;
using Gradients;
using Xunit;

public class GradientPainterTests{
	[Theory]
	[InlineData(GradientPainter.GradientMode.Horizontal)]
	[InlineData(GradientPainter.GradientMode.Vertical)]
	public void FillsTheBoundsFromStartToEndColour(GradientPainter.GradientMode mode){
		using(var bitmap = new Bitmap(120, 120)){
			using(Graphics graphics = Graphics.FromImage(bitmap))
				Assert.True(GradientPainter.FillGradient(graphics, new Rectangle(10, 10, 100, 100), Color.Red, Color.Blue, mode));
			Func<int, Color> at = offset => mode == GradientPainter.GradientMode.Horizontal ? bitmap.GetPixel(10 + offset, 60) : bitmap.GetPixel(60, 10 + offset);
			// Offset 0 is the start edge and offset 99 the end edge, so each must be close to full
			// red or full blue.
			Assert.InRange(at(0).R, 240, 255);
			Assert.InRange(at(99).B, 240, 255);
			// Halfway along, at offset 50, both red and blue should be near half intensity, so
			// each must fall within 100 to 155.
			Assert.InRange(at(50).R, 100, 155);
			Assert.InRange(at(50).B, 100, 155);
			// Pixel (5, 5) lies outside the filled square, so it must keep the new bitmap's
			// initial alpha of 0.
			Assert.Equal(0, bitmap.GetPixel(5, 5).A);
		}
	}
}

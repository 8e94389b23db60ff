/*
 * Gives managed layouts for a gradient's coloured corner points and the rectangles joining them,
 * and imports the native fill as hc, which takes arrays of both with their counts and a fill mode.
 */
using System.Drawing;
using System.Runtime.InteropServices;

namespace h{
	// GDI's GradientFill (msimg32.dll), its TRIVERTEX and GRADIENT_RECT.
	internal static class ag{
		public struct GradientVertex{
			public int x, y;
			public ushort red, green, blue, alpha;

			public GradientVertex(int x, int y, Color color){
				this.x = x;
				this.y = y;
				// The native channels are 16 bits wide, so each 8-bit channel is shifted into the
				// high byte: R = 128 becomes 0x8000 and 255 becomes 0xFF00.
				red = (ushort)(color.R << 8);
				green = (ushort)(color.G << 8);
				blue = (ushort)(color.B << 8);
				alpha = (ushort)(color.A << 8);
			}
		}

		public struct GradientRect{
			/// <summary>
			/// Indices into the vertex array passed to hc, naming the two opposite corners of one
			/// rectangle.
			/// </summary>
			public uint upperLeft, lowerRight;

			public GradientRect(uint upperLeft, uint lowerRight){
				this.upperLeft = upperLeft;
				this.lowerRight = lowerRight;
			}
		}

		[DllImport("msimg32.dll", EntryPoint = "GradientFill")]
		public static extern bool hc(nint hdc, GradientVertex[] vertices, uint vertexCount,
			GradientRect[] mesh, uint meshCount, uint mode);
	}
}

/*
 * Fills a rectangle with a two-color gradient by passing two corner vertices and one rectangle to
 * h.ag.hc on the Graphics' device context. The mode value is passed through as a uint.
 */
using System; 
using System.Drawing;

namespace Gradients{
    public sealed class GradientPainter {
        public static bool FillGradient(System.Drawing.Graphics graphics,
            System.Drawing.Rectangle bounds, Color startColor, Color endColor,
            GradientPainter.GradientMode mode){
            
            // The first vertex is the top-left corner with startColor, and the second is the
            // bottom-right corner with endColor. GradientRect(0,1) holds the positions of those
            // two vertices.
            h.ag.GradientVertex[] vertices = 
		        new h.ag.GradientVertex[2]{
		            new h.ag.GradientVertex(
		                bounds.X,bounds.Y,startColor),
                    new h.ag.GradientVertex(
                        bounds.Right,bounds.Bottom,endColor
                    )
                };
            h.ag.GradientRect[] rectangles= new 
                h.ag.GradientRect[1]{
                    new h.ag.GradientRect(0,1)
                };
            nint hdc= graphics.GetHdc();
		    bool result = h.ag.hc(hdc,vertices, 
			    (uint)vertices.Length,rectangles, 
			    (uint)rectangles.Length, (uint)mode);
		    // The HDC is released after the call so that the Graphics can be drawn on again.
		    graphics.ReleaseHdc(hdc);
		    return result;
	    }

	    public enum GradientMode:int {
		    Horizontal = 0,
		    Vertical = 1
	    }

    }
} //namespace

using System.Drawing;
using System.Windows.Forms;
using Gradients;

// A window that paints a horizontal and a vertical gradient with GradientPainter.FillGradient.
static class Program{
	static void Main(){
		var form = new Form{ ClientSize = new Size(300, 200) };
		form.Paint += (sender, e) => {
			GradientPainter.FillGradient(e.Graphics, new Rectangle(0, 0, 300, 100), Color.Red, Color.Blue, GradientPainter.GradientMode.Horizontal);
			GradientPainter.FillGradient(e.Graphics, new Rectangle(0, 100, 300, 100), Color.Yellow, Color.Green, GradientPainter.GradientMode.Vertical);
		};
		Application.Run(form);
	}
}

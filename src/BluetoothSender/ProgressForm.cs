/*
 * A small fixed-size window filled by the public label hv, which callers set to show status text.
 */
namespace BluetoothSender{
	public class ProgressForm : System.Windows.Forms.Form{
		public System.Windows.Forms.Label hv;

		public ProgressForm(){
			hv = new System.Windows.Forms.Label();
			hv.Dock = System.Windows.Forms.DockStyle.Fill;
			ClientSize = new System.Drawing.Size(176, 40);
			Controls.Add(hv);
		}
	}
}

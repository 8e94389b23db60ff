/*
 * Opens the send window with every command-line argument queued as a file path to send.
 */
using System;
using System.Windows.Forms;

namespace BluetoothSender{
	static class Program{
		[STAThread]
		static void Main(string[] args){
			SendForm form = new SendForm();
			form.FilePaths.AddRange(args);
			Application.Run(form);
		}
	}
}

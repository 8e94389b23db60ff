/*
 * Lists nearby Bluetooth devices and sends the files in FilePaths to the one the user picks. On
 * load, the form shows a progress window while it runs discovery. The device names go into Devices
 * in the same order as the deviceInfos array. Send opens a BluetoothClient to the selected
 * device's OBEX Object Push service. It then starts an ObexClientSession with a Count header, PUTs
 * each path in FilePaths, and asks whether to continue or close. The client and stream fields are
 * opened for each operation and cleared afterwards, and OnFormDisposed closes anything still open.
 */
using System;
using System.Drawing;using System.Collections;
using System.Windows.Forms;

using System.IO;
using System.Net;

using System.ComponentModel;
using System.Net.Sockets;
using InTheHand.Net.Bluetooth;
using InTheHand.Net;
using InTheHand.Net.Sockets;
using Brecham.Obex;

namespace BluetoothSender{
	public class SendForm : System.Windows.Forms.Form{

		private System.ComponentModel.IContainer components ;
		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.MenuItem sendMenuItem;
		private System.Windows.Forms.MenuItem closeMenuItem;
		/// <summary>
		/// Rows are added in the same order as deviceInfos, so a selected index here is also an
		/// index into deviceInfos.
		/// </summary>
		public System.Windows.Forms.ListView Devices;
		private System.Windows.Forms.Label statusLabel;
		private BluetoothClient client;
		private NetworkStream stream;
		private BluetoothDeviceInfo[] deviceInfos;
		/// <summary>
		/// Callers fill this before pressing Send, and the send loop reads each entry as a string
		/// path. When it is empty, the session still connects, with a Count of 0.
		/// </summary>
		public ArrayList FilePaths;

		public SendForm(){
			InitializeComponent();
			FilePaths =  new ArrayList();
		}
		
		
		protected override void Dispose( bool disposing ){
			if( disposing){
				if(components != null){
					components.Dispose();                  
				}              
			}
			base.Dispose( disposing );      
		}

		private void InitializeComponent(){
			this .mainMenu = new System.Windows.Forms.MainMenu() ;
			sendMenuItem = new  System.Windows.Forms.MenuItem() ;	
			closeMenuItem = new System.Windows.Forms.MenuItem() ;
			Devices = new System.Windows.Forms.ListView() ;
			statusLabel = new System.Windows.Forms.Label();
			SuspendLayout();
			
			this .mainMenu.MenuItems.Add( sendMenuItem ) ;
			this .mainMenu.MenuItems.Add( closeMenuItem ) ;

			this.sendMenuItem.Text= Base64TextDecoder.iw("UwBlAG4AZAA=");
			this.sendMenuItem.Click +=
				new EventHandler(this.OnSendClick);

			this.closeMenuItem.Text = Base64TextDecoder.iw("");
			this.closeMenuItem.Click += 
				new EventHandler(this.OnCloseClick);

			this .Devices .HeaderStyle =
				System.Windows.Forms.ColumnHeaderStyle.None;
			this .Devices .Location =new System.Drawing.Point(0, 41) ;
			this .Devices .Name = Base64TextDecoder.iw("");
			this .Devices .Size = new System.Drawing.Size(171, 139);
			this .Devices .TabIndex = 0;
			this .Devices .View = System.Windows.Forms.View.List;

			statusLabel.Location = new System.Drawing.Point(4, 4);
			statusLabel.Name = Base64TextDecoder.iw("UwB0AGEAdAB1AHMAVABlAHgAdAA=");
			statusLabel.Size = new System.Drawing.Size(152, 34);
			statusLabel.Text = "";

			AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;

			AutoScroll = true;
			ClientSize = new System.Drawing.Size(176, 180);
			this .Controls.Add(statusLabel);
			this .Controls.Add(this .Devices);
			this .Menu = this .mainMenu;
			Name = Base64TextDecoder.iw("TwBiAGUAeABGAG8AcgBtAA==");
			Text = Base64TextDecoder.iw("UwBlAG4AZAAgAEMAbwBuAHQAYQBjAHQA");
			this. Closed += new System.EventHandler(this.OnFormClosed);
			Activated += new System.EventHandler(this.OnFormActivated);
			this.Disposed += 
				new System.EventHandler(this.OnFormDisposed);
			Load += new System.EventHandler(this.OnFormLoad);
			ResumeLayout(false); 
		}


		private void OnFormActivated(object sender, System.EventArgs e){
			ForeColor = SystemColors.ControlText;
			BackColor = SystemColors.Info;

		}

		/// <summary>
		/// DoEvents lets the progress window paint before discovery blocks the UI thread. While the
		/// form is disabled, it ignores input until the search returns.
		/// </summary>
		private void OnFormLoad(object sender, System.EventArgs e){
			ProgressForm progress = new  
				ProgressForm();
			progress.Owner=this;
			progress.hv.Text = Base64TextDecoder.iw("");
			progress.Show();

			Application.DoEvents();
			
			Enabled = false;
			SearchDevices();
			Enabled = true;		


			Visible = true;
			progress.Dispose();
		}
		 

		/// <summary>
		/// Discovery asks for at most 255 devices. If anything throws, Send is disabled, client and
		/// deviceInfos are cleared, and no list entries are added.
		/// </summary>
		private void SearchDevices(){
			
			try{
				BluetoothRadio.PrimaryRadio.Mode 
					= RadioMode.Connectable;
				client = new BluetoothClient();
				deviceInfos = client.DiscoverDevices(255,false,true, 
					true);

			}			
			catch(System.Exception){
				MessageBox.Show(Base64TextDecoder.iw("VQBuAGEAYgBsAGUAIAB0AG8AIABzAGUAYQByAGMAaAAgAGYAbwByACAAYQAgAEIAbAB1AGUAdABvAG8AdABoACAARABlAHYAaQBjAGUAIQA=")
					,Base64TextDecoder.iw("RABlAHYAaQBjAGUAIABTAGUAYQByAGMAaAAgAEYAYQBpAGwAZQBkAA=="),MessageBoxButtons.OK,
					MessageBoxIcon.Exclamation,
					MessageBoxDefaultButton.Button1);	
				statusLabel.Text = Base64TextDecoder.iw("");
				sendMenuItem.Enabled = false;
				if(client!=null){
					client.Close();
				}
				client = null;
				deviceInfos = null;
				return;
			}

			
			foreach(BluetoothDeviceInfo deviceInfo in deviceInfos){
				this.Devices.Items.Add(new 
					ListViewItem(deviceInfo.DeviceName));
			}
			// With no device found, Send is disabled. Otherwise the first row is preselected so
			// that Send has a target right away.
			if(this.Devices.Items.Count==0){
				sendMenuItem.Enabled = false;
				statusLabel.Text = Base64TextDecoder.iw("");
			}
			else{
				this.Devices.Items[0].Selected=true;
				statusLabel.Text = Base64TextDecoder.iw("UABsAGUAYQBzAGUAIABTAGUAbABlAGMAdAAgAGEAIABEAGUAdgBpAGMAZQA6AA==");
			}
			// Discovery is finished, so this client is released. OnSendClick opens its own
			// connection.
			client.Close();
			client = null;
		}
		 

		private void OnCloseClick(object sender, 
			System.EventArgs e){
			Close();
		}
		 

		private void OnFormClosed(object sender, 
			System.EventArgs e){
		 
		}


		/// <summary>
		/// Closes any stream or client still open, for example if the form is disposed
		/// mid-operation, and drops the references.
		/// </summary>
		private void OnFormDisposed(object sender, 
			System.EventArgs e){
			if(stream!=null){	
				stream.Close();
			}
			if(client!=null){
				client.Close();
			}

			deviceInfos = null;
			client = null;
			stream = null ;
		}
	



		private void OnSendClick(object sender, System.EventArgs e){
				int deviceIndex = 0;
				BluetoothAddress address= null;

				// Returns quietly when no row is selected.
				if(Devices.SelectedIndices.Count==0){
					return;
				}
				deviceIndex = Devices.SelectedIndices[0];
				address = deviceInfos[deviceIndex].
					DeviceAddress;

				if(address==null){
					return;
				}

				Cursor.Current = Cursors.WaitCursor;

				//Create a EndPoint object for the device to which
				//to send the file
				try{
					BluetoothEndPoint endPoint= 
						new BluetoothEndPoint(address,
						BluetoothService.ObexObjectPush);

					//Connect to this device
					client = new BluetoothClient();
					// Any failure while connecting or getting the stream is handled by the catch
					// below. It shows a message naming the device, releases the client, and
					// returns before any OBEX session is started.
					client.Connect(endPoint);

					//Get the network stream which is needed by the Obex session
					stream = client.GetStream();
			
				}
				catch(Exception){
					Cursor.Current = Cursors.Default;
					MessageBox.Show(Base64TextDecoder.iw("VQBuAGEAYgBsAGUAIAB0AG8AIABjAG8AbgBuAGUAYwB0ACAAdABvACAA") + deviceInfos[deviceIndex].
						DeviceName + Base64TextDecoder.iw("IQAKAE0AYQBrAGUAIABzAHUAcgBlACAAQgBsAHUAZQB0AG8AbwB0AGgAIABpAHMAIAB0AHUAcgBuAGUAZAAgAG8AbgAgAGkAbgAgAHQAaABpAHMAIABkAGUAdgBpAGMAZQAgAGEAcwAgAHcAZQBsAGwAIABhAHMAIAB0AGgAZQAgAHIAZQBjAGUAaQB2AGkAbgBnACAAZABlAHYAaQBjAGUA"),
						Base64TextDecoder.iw("QgBsAHUAZQB0AG8AbwB0AGgAIABDAG8AbgBuAGUAYwB0AGkAbwBuACAARQByAHIAbwByAA=="),
						MessageBoxButtons.OK,
						MessageBoxIcon.Exclamation,
						MessageBoxDefaultButton.Button1);

					if(client!=null){
						client.Close();
					}
					client = null;
					stream = null;
					return;
				}
			
				// The session takes the connected stream and a buffer size of 65535, and the Count
				// header tells the receiver how many files will follow.
				try {
					//You need to pass the network stream along with the  
					//receive buffer size 
					ObexClientSession session=  
						new 
						ObexClientSession
						(stream, 65535);

					//Add a Count header with the number of files
					//we will be sending across.
					ObexHeaderCollection headers=  
						new 
						ObexHeaderCollection();

					headers.Add( ObexHeaderId.Count ,
						FilePaths.Count);

					//Connect to the remote device
					session.Connect(headers);

					//Send the files over one by one
					if(FilePaths.Count>0){
						foreach(string	filePath  in FilePaths){
							// Each file has its own try, so one unreadable or rejected file shows
							// a message and the loop goes on with the next path.
							try{
								SendFile(session,filePath);
							}
							catch(Exception){
								MessageBox.Show(Base64TextDecoder.iw("")+filePath);
							}
						}
					}
				}
				catch(Exception sessionError){
					Cursor.Current = Cursors.Default;

					MessageBox.Show(Base64TextDecoder.iw("")
						+ 
						sessionError.Message,
						Base64TextDecoder.iw("QgBsAHUAZQB0AG8AbwB0AGgAIABTAGUAcwBzAGkAbwBuACAARgBhAGkAbAB1AHIAZQA="),
						MessageBoxButtons.OK,
						MessageBoxIcon.Exclamation,
						MessageBoxDefaultButton.Button1);
					return;
				}
				finally{
					client.Close();
					stream.Close();
					
				
					stream = null;
					client = null;				
					Cursor.Current = Cursors.Default;
				}
			

			DialogResult answer = MessageBox.Show(

				Base64TextDecoder.iw("RgBpAGwAZQAgAFQAcgBhAG4AcwBmAGUAcgAgAEMAbwBtAHAAbABlAHQAZQAhAAoACgBEAG8AIAB5AG8AdQAgAHcAaQBzAGgAIAB0AG8AIAB0AHIAYQBuAHMAZgBlAHIAIAB0AGgAZQBzAGUAIABwAGkAYwB0AHUAcgBlAHMAIAB0AG8AIABhAG4AbwB0AGgAZQByACAAZABlAHYAaQBjAGUAPwA="),
					
				Base64TextDecoder.iw("VAByAGEAbgBzAGYAZQByACAAQwBvAG0AcABsAGUAdABlAA=="),
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Question,
				MessageBoxDefaultButton.Button1);
			// Answering No closes the form. Yes leaves it open so that another device can be
			// picked and sent to.
			if(answer==DialogResult.No){
				Close();
			}
			
		}


		//<summary>
		//Send a file via the ObexClientSession object 
		//<summary>
		private void SendFile(ObexClientSession session, string path) {

			// The using block closes the file even if PutFrom throws. Only the name without its
			// directory is sent, with the stream length as the declared size.
			FileInfo fileInfo = new FileInfo(path);
			using(FileStream fileStream = File.OpenRead(path)){

				string fileName= fileInfo.Name;
			
				session.PutFrom(fileStream, fileName, null, fileStream.Length);
			}
		}

	}//end_class

}//end_namespace

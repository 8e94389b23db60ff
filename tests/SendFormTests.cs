/*
 * Drives SendForm against the stub devices: each test gets a fresh temporary folder with phone and
 * laptop subfolders named in BLUETOOTH_DEVICES, and a 50 ms timer answers every open modal box
 * with the next queued DialogResult, or No once the queue is empty, counting each box in boxes.
 * Parallel runs are disabled because the tests share that environment variable and the
 * application's open-forms list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BluetoothSender;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SendFormTests : IDisposable{
	/// <summary>
	/// xUnit builds a new instance for each test, so every test gets its own random folder, which
	/// Dispose deletes.
	/// </summary>
	readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
	readonly Queue<DialogResult> answers = new Queue<DialogResult>();
	readonly Timer boxAnswerer = new Timer{ Interval = 50 };
	int boxes;

	public SendFormTests(){
		Directory.CreateDirectory(dir + "/phone");
		Directory.CreateDirectory(dir + "/laptop");
		Environment.SetEnvironmentVariable("BLUETOOTH_DEVICES", $"Phone={dir}/phone;Laptop={dir}/laptop");
		boxAnswerer.Tick += (sender, e) => {
			// ToList copies the open forms first, so the loop does not walk the live collection
			// while answered boxes close.
			foreach(Form box in Application.OpenForms.Cast<Form>().Where(form => form.Modal).ToList()){
				boxes++;
				box.DialogResult = answers.Count > 0 ? answers.Dequeue() : DialogResult.No;
			}
		};
		boxAnswerer.Start();
	}

	public void Dispose(){
		boxAnswerer.Dispose();
		foreach(Form form in Application.OpenForms.Cast<Form>().ToList()) form.Dispose();
		Directory.Delete(dir, true);
	}

	SendForm Start(params string[] paths){
		var form = new SendForm();
		form.FilePaths.AddRange(paths);
		form.Show();
		return form;
	}

	[Fact]
	public void SearchListsTheDevicesInRange(){
		SendForm form = Start();
		// The devices must appear in the order BLUETOOTH_DEVICES lists them, with the first one
		// already selected, sending enabled, and no box shown.
		Assert.Equal(new[]{ "Phone", "Laptop" }, form.Devices.Items.Cast<ListViewItem>().Select(item => item.Text));
		Assert.True(form.Devices.Items[0].Selected);
		Assert.True(form.Menu.MenuItems[0].Enabled);
		Assert.Equal(0, boxes);
	}

	[Fact]
	public void WithoutRadioTheSearchFailsAndSendIsDisabled(){
		// With the variable cleared, the stub's PrimaryRadio is null, so exactly one box is
		// expected, the list stays empty, and sending stays disabled.
		Environment.SetEnvironmentVariable("BLUETOOTH_DEVICES", null);
		SendForm form = Start();
		Assert.Equal(1, boxes);
		Assert.Empty(form.Devices.Items);
		Assert.False(form.Menu.MenuItems[0].Enabled);
	}

	[Fact]
	public void SendDeliversEveryFileAndSkipsAMissingOne(){
		// Seeded, so the bytes repeat on every run; 10000 bytes exceed the stub phone's 4096-byte
		// packet limit, so this file can only arrive split over several packets.
		var big = new byte[10000];
		new Random(1).NextBytes(big);
		File.WriteAllBytes(dir + "/big.bin", big);
		File.WriteAllText(dir + "/small.txt", "hello");
		SendForm form = Start(dir + "/big.bin", dir + "/missing.txt", dir + "/small.txt");
		// The timer uses these answers in order, OK and then Yes, for the two boxes this send is
		// expected to raise.
		answers.Enqueue(DialogResult.OK);
		answers.Enqueue(DialogResult.Yes);
		form.Menu.MenuItems[0].PerformClick();
		Assert.Equal(big, File.ReadAllBytes(dir + "/phone/big.bin"));
		Assert.Equal("hello", File.ReadAllText(dir + "/phone/small.txt"));
		Assert.Equal(2, boxes);
		Assert.False(form.IsDisposed);

		// With the queue now empty, both boxes of the second send get No, making four in all,
		// after which the form is expected to be disposed.
		form.Devices.Items[0].Selected = false;
		form.Devices.Items[1].Selected = true;
		form.Menu.MenuItems[0].PerformClick();
		Assert.Equal(big, File.ReadAllBytes(dir + "/laptop/big.bin"));
		Assert.Equal(4, boxes);
		Assert.True(form.IsDisposed);
	}

	[Fact]
	public void CloseClosesTheForm(){
		SendForm form = Start();
		form.Menu.MenuItems[1].PerformClick();
		Assert.True(form.IsDisposed);
	}
}

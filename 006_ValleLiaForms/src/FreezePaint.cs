/*
 * Hides repainting of a main form by laying a borderless, non-activating form that skips
 * background painting over its client area. Initialize must run first: it closes overlays from an
 * earlier call, records the main form and builds two overlays, one ordinary owned form and one
 * TopMost. Freeze and FreezeTopMost act as reference counts. Each true adds one and shows the
 * overlay on the first, and each false removes one and hides it at zero. Before Initialize both
 * setters do nothing.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Forms
{
	public class FreezePaint
	{
		#region - public method -

		public static void Initialize(Form mainForm)
		{
			// Calling Initialize again closes the earlier overlays and resets both counts to zero,
			// dropping any freezes still pending.
			if (dummyForm != null)
			{
				dummyForm.Close();
				dummyForm = null;
			}
			if (dummyForm2 != null)
			{
				dummyForm2.Close();
				dummyForm2 = null;
			}

			FreezePaint.mainForm = mainForm;

			// ダミー画面のセットアップ
			// この配置、この順序でないと描画の開始／終了でちらつく。
			dummyForm = new DummyForm();
			dummyForm.Owner = mainForm;
			dummyForm.FormBorderStyle = FormBorderStyle.None;
			dummyForm.StartPosition = FormStartPosition.Manual;
			dummyForm.ShowInTaskbar = false;
			freezeCount = 0;

			// サブメインのセットアップ
			dummyForm2 = new DummyForm();
			dummyForm2.Owner = mainForm;
			dummyForm2.FormBorderStyle = FormBorderStyle.None;
			dummyForm2.StartPosition = FormStartPosition.Manual;
			dummyForm2.TopMost = true;							// 最前面
			dummyForm2.ShowInTaskbar = false;
			freezeCount2 = 0;
		}

		#endregion - public method -

		#region - public property -

		public static bool Freeze
		{
			get
			{
				return (freezeCount > 0);
			}

			set
			{
				if (mainForm != null)
				{
					if (value == true)
					{
						if (freezeCount == 0)
						{
							// The client rectangle is converted to screen coordinates because the
							// overlay is a top-level form; it is sized only on the 0 to 1
							// transition.
							Rectangle clientRect = mainForm.ClientRectangle;
							Rectangle rect = mainForm.RectangleToScreen(clientRect);
							dummyForm.Bounds = rect;
							dummyForm.Show(mainForm);
						}
						freezeCount++;
					}
					else if (freezeCount > 0)
					{
						// A false with the count already zero is ignored, so extra unfreezes
						// cannot drive the count negative.
						freezeCount--;
						if (freezeCount == 0)
						{
							dummyForm.Hide();
						}
					}
				}
			}
		}

		public static bool FreezeTopMost
		{
			get
			{
				return (freezeCount2 > 0);
			}

			set
			{
				if (mainForm != null)
				{
					if (value == true)
					{
						if (freezeCount2 == 0)
						{
							Rectangle clientRect = mainForm.ClientRectangle;
							Rectangle rect = mainForm.RectangleToScreen(clientRect);
							dummyForm2.Bounds = rect;
							dummyForm2.Show(mainForm);
						}
						freezeCount2++;
					}
					else if (freezeCount2 > 0)
					{
						freezeCount2--;
						if (freezeCount2 == 0)
						{
							dummyForm2.Hide();
						}
					}
				}
			}
		}

		#endregion - public property -

		#region nested - class DummyForm

		private class DummyForm : Form
		{
			public DummyForm() : base()
			{
			}

			/// <summary>
			/// Returning true lets Show display the overlay without taking focus from the main
			/// form.
			/// </summary>
			protected override bool ShowWithoutActivation
			{
				get
				{
					return true;
				}
			}

			protected override void OnPaintBackground(PaintEventArgs e)
			{
			}
		}
		#endregion nested - class DummyForm

		private static Form mainForm;
		private static DummyForm dummyForm;
		private static int freezeCount = 0;

		/// <summary>
		/// Second overlay with its own count, independent of the first.
		/// </summary>
		private static DummyForm dummyForm2;
		private static int freezeCount2 = 0;
	}
}

/*
 * Copies the bitmap of the first image entity on the current layout to the clipboard. OnInitialize
 * does all the work. It returns false, so the command does not go on, when the worksheet, layout,
 * image entity, image data or bitmap is missing. The other lifecycle overrides are empty.
 */
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace ValleLia.Commands.Common
{
	public class CopyImage : Command
	{
		/// <summary>
		/// Returns true only after the bitmap is on the clipboard. A null at any link from entity
		/// to bitmap returns false before the clipboard is touched.
		/// </summary>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			ImageB image = FindImage(base.CurrentWorkSheet, base.CurrentLayoutID);
			if (image == null)
			{
				return false;
			}
			Image1 image2 = image.Image;
			if (image2 == null)
			{
				return false;
			}
			Bitmap bitmap = image2.Bitmap;
			if (bitmap == null)
			{
				return false;
			}
			ValleLia.Application.Clipboard.SetDataObject(bitmap);
			ValleLia.Application.Message.Debug("Exported an image clipboard.");
			ValleLia.Application.Message.UseBeep();
			return true;
		}

		public override void OnStart()
		{
		}

		public override void OnEnd()
		{
		}

		public override void OnEnter()
		{
		}

		public override void OnEnterStatus(ValleLia.Tools.CommandStatus status)
		{
		}

		public override void OnBack()
		{
		}

		public override void OnBackStatus(ValleLia.Tools.CommandStatus status)
		{
		}

		public override void OnShownContextForm(ContextForm contextForm)
		{
		}

		/// <summary>
		/// Returns the first ImageB in the layout's enumeration order, so when there are several
		/// images only the first is used. The finally block disposes the enumerator even on the
		/// early return.
		/// </summary>
		private ImageB FindImage(ValleLia.Drawing.WorkSheet wks, uint layoutID)
		{
			if (wks == null)
			{
				return null;
			}
			ValleLia.Drawing.WorkLayout workLayout = wks.FindLayout(layoutID);
			if (workLayout == null)
			{
				return null;
			}
			IEnumerator enumerator = workLayout.Entities.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					DbEntity dbEntity = (DbEntity)enumerator.Current;
					ImageB imageB = dbEntity as ImageB;
					if (imageB != null)
					{
						return imageB;
					}
				}
			}
			finally
			{
				IDisposable disposable;
				if ((disposable = (enumerator as IDisposable)) != null)
				{
					disposable.Dispose();
				}
			}
			return null;
		}
	}
}

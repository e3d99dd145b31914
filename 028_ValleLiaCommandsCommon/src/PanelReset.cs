/*
 * Empties the caller's selection when initialized and reports success, then sets an operation
 * message when started; ending does nothing.
 */
using System;
using static System.Net.Mime.MediaTypeNames;
using ValleLia.Primitives;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;

namespace ValleLia.Commands.Common {
	public class PanelReset : Command{
		public PanelReset() {}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity) {

			// Clearing here means the command starts with no selected entities, whatever was
			// selected before it ran.
			selectEntity.Clear();

			GC.KeepAlive(this);
			return true;
		}

		public override void OnStart() {

			OperationMessage = "？？？？？を指定します";
		}

		public override void OnEnd() {}
	}
}

namespace ValleLia.Commands
{
	/// <summary>
	/// The drawing file versions at which the document format changed; a version a.b.c.d is held
	/// as 0xaabbccdd, so that older files compare lower.
	/// </summary>
	public static class DbDocument
	{
		public const uint Version_04010000 = 0x04010000u;
		public const uint Version_05000004 = 0x05000004u;
		public const uint Version_05000100 = 0x05000100u;
		public const uint Version_05010000 = 0x05010000u;
		public const uint Version_06000001 = 0x06000001u;
		public const uint Version_06000004 = 0x06000004u;
		public const uint Version_06000005 = 0x06000005u;
		public const uint Version_06000008 = 0x06000008u;
		public const uint Version_06000100 = 0x06000100u;
		public const uint Version_06000104 = 0x06000104u;
		public const uint Version_06000107 = 0x06000107u;
		public const uint Version_0600010B = 0x0600010Bu;
		public const uint Version_0600010D = 0x0600010Du;
	}

	public abstract partial class Command
	{
		// The drawing versions that the conversions of Command.Database.cs test against (see DbDocument).
		private const uint DrawingVersion06010000 = 0x06010000u;
		private const uint DrawingVersion0700000A = 0x0700000Au;
		private const uint DrawingVersion0700000D = 0x0700000Du;
		private const uint DrawingVersion07010000 = 0x07010000u;
		private const uint DrawingVersion08000001 = 0x08000001u;
		private const uint DrawingVersion08000003 = 0x08000003u;
		private const uint DrawingVersion08000005 = 0x08000005u;
		private const uint DrawingVersion08000007 = 0x08000007u;
		private const uint DrawingVersion0800000C = 0x0800000Cu;
		private const uint DrawingVersion0800000E = 0x0800000Eu;
		private const uint DrawingVersion0800000F = 0x0800000Fu;
	}
}

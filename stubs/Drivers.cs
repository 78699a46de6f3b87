// Stand-in for the SCS900 drivers: the GPS receivers and the survey instruments, which keep the last simulated position
using Brimeto.Notelib;

namespace Brimeto.SCS900.Driver.GPS
{
	public class GPSInterface
	{
		public static readonly GPSInterface TheReceivers = new GPSInterface();

		public bool IsFakeGPS { get; set; }
		public NLLocation Position { get; private set; }

		public void UpdateMouseClickedPosition(NLLocation location) { Position = location; }
	}
}

namespace Brimeto.SCS900.Driver.Instrument
{
	public class InstrumentsInterface
	{
		public static readonly InstrumentsInterface TheInstruments = new InstrumentsInterface();

		public bool ManualConnection { get; set; }
		public NLLocation Position { get; private set; }

		public bool IsManualConnection() { return ManualConnection; }
		public void UpdateMouseClickedPosition(NLLocation location) { Position = location; }
	}
}

/*
 * Bridges the shared RFID controller to the Zebra reader SDK on Android and keeps a list of reader
 * wrappers that the controller addresses by index. Initialise registers for reader arrival and
 * removal, then on a pool thread fills the list from the SDK and reconnects the reader remembered
 * by the controller. Connecting runs on a pool thread and configures the reader's events, power
 * and tag storage before reporting success. Scans and SDK events all act on the first reader
 * marked Connected, and tag reads, trigger presses and disconnections are passed back to the
 * controller. Methods marked Synchronized lock this instance, so listing, connecting, configuring
 * and arrival or removal of readers never interleave.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using Android.App;
using ElteNex.HardwareFeatures.RFID;
using Com.Zebra.Rfid.Api3;

[assembly: Xamarin.Forms.Dependency(typeof(ElteNex.Droid.RFIDControllerPlatformCode_Droid))]
namespace ElteNex.Droid
{
	/// <summary>
	/// Registered as the Xamarin.Forms dependency for IRFIDControllerPlatformCode, and derives from
	/// Java.Lang.Object so the SDK can call it back as a Java listener.
	/// </summary>
	public class RFIDControllerPlatformCode_Droid : Java.Lang.Object, IRFIDControllerPlatformCode, Readers.IRFIDReaderEventHandler, IRfidEventsListener 
	{
		#region Properties
		public bool RFIDSupported => true;
		/// <summary>
		/// A reader's position in this list is the index the controller uses, and each reader's Idx
		/// is kept equal to that position.
		/// </summary>
		private List<CBRFIDReader_Droid> readers = new List<CBRFIDReader_Droid>();
		#endregion
		#region Variables
		/// <summary>
		/// SDK handler for one transport, serial or Bluetooth; it is built once and reused
		/// afterwards.
		/// </summary>
		private Readers readersHandler;
		/// <summary>
		/// Receives every state change, tag batch, trigger event and error raised here.
		/// </summary>
		private IRFIDController parentController;
		#endregion
		#region Functions
		/// <summary>
		/// Must run before any other call, since the other methods report to parentController and
		/// use the list this fills.
		/// </summary>
		public void Initialise(IRFIDController parentController)
		{
			this.parentController = parentController;
			Readers.Attach(this);
            // Discovery and reconnecting run on a pool thread so Initialise returns without
            // waiting on the hardware.
            ThreadPool.QueueUserWorkItem(o =>
            {
                GetAvailableReaders();
				// -1 means no reader has connected yet, so nothing is reconnected.
				if (parentController.LastConnectedReaderIndex != -1)
				{
					ConnectToDeviceAsync(parentController.LastConnectedReaderIndex);
				}
            });
		}
		/// <summary>
		/// Returns the first reader with status Connected in list order, or null when there is
		/// none; every scan and read event uses this reader.
		/// </summary>
		CBRFIDReader_Droid GetConnectedReader()
        {
			if (readers == null)
				return null;
			foreach (CBRFIDReader_Droid i in readers)
				if (i.ConnectionStatus == CBRFIDReader.ConnectionState.Connected)
					return i;
			return null;
        }
		/// <summary>
		/// Synchronized locks this instance, so a rebuild cannot overlap a connect or an arrival or
		/// removal event that also changes the list.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		private void GetAvailableReaders()
		{
			bool SerialFailed = false;
			IList<ReaderDevice> devList = null;
			try
			{
				// The serial transport is tried first; when building it or reading its list
				// throws, the handler is disposed and cleared so the Bluetooth attempt below runs.
				if (readersHandler == null)
				{
					readersHandler = new Readers(Application.Context, ENUM_TRANSPORT.ServiceSerial);
					devList = readersHandler.AvailableRFIDReaderList;
				}
			}
			catch (Exception ex)
			{
				SerialFailed = true;
				if (readersHandler != null)
					readersHandler.Dispose();
				readersHandler = null;
				readersHandler = null;
			}
			try
			{
				// Bluetooth is tried only after serial failed; if it throws as well, the handler
				// stays null and devList stays null.
				if (SerialFailed && readersHandler == null)
				{
					readersHandler = new Readers(Application.Context, ENUM_TRANSPORT.Bluetooth);
					devList = readersHandler.AvailableRFIDReaderList;
				}
			}
			catch (Exception ex)
			{
				if (readersHandler != null)
					readersHandler.Dispose();
				readersHandler = null;
				readersHandler = null;
			}
			string hostName = null;
			ReaderDevice readerDevice = null;
			// The connected reader's host name and device are saved before the list is cleared, so
			// its connection survives the rebuild.
			if (readers == null)
				readers = new List<CBRFIDReader_Droid>();
			else
			{
				CBRFIDReader_Droid connectedReader = GetConnectedReader();
				if (connectedReader != null)
				{
					hostName = connectedReader.HostName;
					readerDevice = connectedReader.ZebraReaderDevice;
				}
				readers.Clear();
			}
			// New readers are numbered 0, 1, 2 in device order, so each Idx matches its list
			// position.
			int idx = 0;
			if (devList != null)
			{
				foreach (ReaderDevice device in devList)
					readers.Add(new CBRFIDReader_Droid
					{
						Idx = idx++,
						Name = device.Name,
						HostName = device.RFIDReader.HostName,
						Address = device.Address,
						ZebraReaderDevice = device
					});
				// A rebuilt entry with the same host name as the saved reader is marked Connected
				// again and gets back its saved device object.
				if (hostName != null)
				{
					foreach (ReaderDevice device in devList)
						foreach(CBRFIDReader_Droid reader in readers)
							if (reader.HostName == hostName)
							{
								reader.ConnectionStatus = CBRFIDReader.ConnectionState.Connected;
								reader.ZebraReaderDevice = readerDevice;
							}
				}
			}
		}
		/// <summary>
		/// Hands out an enumerator over the live list, so a rebuild or an arrival while it is in
		/// use changes what it walks.
		/// </summary>
		public IEnumerator<CBRFIDReader> GetAvailableReadersList()
        {
			return readers.GetEnumerator();
        }
		/// <summary>
		/// Indexes outside the list are ignored, and so are readers that never got a
		/// ZebraRfidReader, which is set on first connect or on arrival.
		/// </summary>
		public void DisconnectFromDeviceAsync(int idx)
        {
			if ((readers == null) || (idx < 0) || (readers.Count <= idx) || (readers[idx] == null))
				return;
			if (readers[idx].ZebraRfidReader != null)
			{
				System.Console.WriteLine("Disconnecting from " + readers[idx].HostName);
				// Disconnecting is visible while the blocking Disconnect call runs; the controller
				// is told only once the status is Disconnected.
				readers[idx].ConnectionStatus = CBRFIDReader.ConnectionState.Disconnecting;
				readers[idx].ZebraRfidReader.Disconnect();
				readers[idx].ConnectionStatus = CBRFIDReader.ConnectionState.Disconnected;
				parentController.ConnectionStateChanged(readers[idx]);
			}
		}
		/// <summary>
		/// Returns before the connection is made; the outcome arrives later through
		/// ConnectionStateChanged or ErrorOccurred.
		/// </summary>
		public ConnectToDeviceResults ConnectToDeviceAsync(int idx)
		{
			// An index of -1 is not an error: nothing is queued and a true result is still
			// returned.
			if (idx != -1)
			{
				if ((readers == null) || (idx < 0) || (readers.Count <= idx))
					return new ConnectToDeviceResults() { Result = false, ErrorCode = ConnectToDeviceResults.ERROR_CODE.IndexOutOfBounds, ErrorMessage = String.Format("Index {0} is out of bounds for avaialble readers", idx) };
				ThreadPool.QueueUserWorkItem(o =>
				{
					ConnectReaderSync(idx);
				});
			}			
			return new ConnectToDeviceResults() { Result = true };
		}
		/// <summary>
		/// Blocks the calling thread until Connect and the configuration finish.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void ConnectReaderSync(int idx)
		{
			try
			{
				System.Console.WriteLine("ConnectReaderSync " + idx + ": Available readers : " + readers.Count);
				// An idx past the end of a list that shrank since the connect was queued is skipped.
				if (idx < readers.Count)
				{
					readers[idx].ConnectionStatus = CBRFIDReader.ConnectionState.Connecting;
					// The SDK reader object is taken from the device on first connect; readers
					// added by RFIDReaderAppeared already have one.
					if (readers[idx].ZebraRfidReader == null)
						readers[idx].ZebraRfidReader = readers[idx].ZebraReaderDevice.RFIDReader;
					readers [idx].ZebraRfidReader.Connect ();
					// Status must be Connected before ConfigureReader, which does nothing for a
					// reader in any other state.
					readers[idx].ConnectionStatus = CBRFIDReader.ConnectionState.Connected;
					ConfigureReader(readers[idx]);
					readers[idx].ConnectionStatus = CBRFIDReader.ConnectionState.Connected;
					parentController.ConnectionStateChanged(readers[idx]);
					System.Console.WriteLine("Connected to " + readers[idx].HostName);
					// Saved so that the next Initialise reconnects to this index automatically.
					parentController.LastConnectedReaderIndex = idx;
				}
			} catch (InvalidUsageException e) {
				// On failure the status becomes Error and the controller is told; only
				// OperationFailureException also raises ErrorOccurred.
				readers [idx].ConnectionStatus = CBRFIDReader.ConnectionState.Error;
				parentController.ConnectionStateChanged(readers[idx]);
				e.PrintStackTrace ();
			} catch (OperationFailureException e) {
				readers [idx].ConnectionStatus = CBRFIDReader.ConnectionState.Error;
				parentController.ConnectionStateChanged(readers[idx]);
				e.PrintStackTrace ();
				parentController.ErrorOccurred("Connection Failed", e);
				System.Console.WriteLine (e.StatusDescription);
			}
		}
		/// <summary>
		/// Only a reader whose status is Connected is configured; settings are applied to antenna
		/// 1.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void ConfigureReader(CBRFIDReader_Droid reader)
		{
			if (reader.ConnectionStatus == CBRFIDReader.ConnectionState.Connected)
			{
				try
				{
					// receive events from reader
					RFIDReader rfidReader = reader.ZebraRfidReader;
					// Registers this object for the reader's read and status events, which arrive
					// in EventReadNotify and EventStatusNotify.
					rfidReader.Events.AddEventsListener(this);
					// HH event 
					rfidReader.Events.SetHandheldEvent(true);
					// tag event
					rfidReader.Events.SetTagReadEvent(true);
					// Tag data is not attached to the read event, so EventReadNotify fetches the
					// tags itself through GetReadTags.
					rfidReader.Events.SetAttachTagDataWithReadEvent(false);
					rfidReader.Events.SetInventoryStartEvent(true);
					rfidReader.Events.SetInventoryStopEvent(true);
					rfidReader.Events.SetOperationEndSummaryEvent(true);
					rfidReader.Events.SetReaderDisconnectEvent(true);
					// set trigger mode as rfid so scanner beam will not come
					rfidReader.Config.SetTriggerMode(ENUM_TRIGGER_MODE.RfidMode, true);
					// power levels are index based so maximum power supported get the last one
					// set antenna configurations
					Antennas.AntennaRfConfig config = rfidReader.Config.Antennas.GetAntennaRfConfig(1);
					config.SetrfModeTableIndex(0);
					// With 270 power levels, for example, index 269 is chosen.
					config.TransmitPowerIndex = rfidReader.ReaderCapabilities.GetTransmitPowerLevelValues().Length-1;
					// Set the singulation control
					Antennas.SingulationControl s1_singulationControl = rfidReader.Config.Antennas.GetSingulationControl(1);
					s1_singulationControl.Session = SESSION.SessionS0;
					s1_singulationControl.Action.InventoryState = INVENTORY_STATE.InventoryStateA;
					s1_singulationControl.Action.SetPerformStateAwareSingulationAction(false);
					// set the tag storage settings
					TagStorageSettings tagStorageS = rfidReader.Config.TagStorageSettings;
					// Storing PeakRssi and TagSeenCount lets EventReadNotify fill PeakRSSI and
					// TagSeenCount for each tag.
					TAG_FIELD[] tagFields = new TAG_FIELD[] { TAG_FIELD.PeakRssi, TAG_FIELD.TagSeenCount };
					tagStorageS.SetTagFields(tagFields);
					// set the configurations
					rfidReader.Config.SetDefaultConfigurations(config, s1_singulationControl, tagStorageS, true, true, null);
					// Check for disabling dynamic power as not permitted by RFD8500
					if (rfidReader.ReaderCapabilities.ModelName.Contains("RFD8500"))
					{
						rfidReader.Config.SetBatchMode(BATCH_MODE.Disable);
						rfidReader.Config.DPOState = DYNAMIC_POWER_OPTIMIZATION.Disable;
					}
				}
				catch (InvalidUsageException e)
				{
					e.PrintStackTrace();
				}
				catch (OperationFailureException e)
				{
					e.PrintStackTrace();
					parentController.ErrorOccurred("Failure Configuring Reader", e);
				}
			}
		}
		#endregion
		#region IRFIDReaderEventHandler Implementation
		/// <summary>
		/// The new reader is appended, so its Idx equals the list count before the add and matches
		/// the index sent to the controller.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RFIDReaderAppeared(ReaderDevice readerDevice)
        {
			CBRFIDReader_Droid reader = new CBRFIDReader_Droid()
			{
				Idx = readers.Count,
				Name = readerDevice.Name,
				HostName = readerDevice.RFIDReader.HostName,
				Address = readerDevice.Address,
				ZebraReaderDevice = readerDevice,
				ZebraRfidReader = readerDevice.RFIDReader
			};
			readers.Add(reader);
			parentController.ReaderAppeared(readers.IndexOf(reader), reader);
		}
		/// <summary>
		/// Finds the reader holding the given device; when none matches, nothing changes and the
		/// controller is not told.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RFIDReaderDisappeared(ReaderDevice readerDevice)
        {
			if (readers != null)
			{
				CBRFIDReader_Droid reader = null;
				foreach (CBRFIDReader_Droid i 
					in readers)
					if (i.ZebraReaderDevice == readerDevice)
					{
						reader = i;
						break;
					}
				if (reader != null)
				{
					readers.Remove(reader);
					// The readers after it move up one place, so each Idx stays its list position.
					for (int i = reader.Idx; i < readers.Count; i++)
						readers[i].Idx = i;
					// The index reported is the position the reader held before removal.
					parentController.ReaderDisappeared(reader.Idx, reader);
				}
			}
		}
		#endregion
		#region Inventory Scanning
		/// <summary>
		/// Returns false only when the SDK throws; when no reader is Connected nothing is started.
		/// </summary>
		public bool StartInventoryScan()
		{
			try
			{
				CBRFIDReader_Droid connectedReader = GetConnectedReader();
				if (connectedReader != null)
					connectedReader.ZebraRfidReader.Actions.Inventory.Perform();
				return true;
			}
			catch (InvalidUsageException e)
			{
				e.PrintStackTrace();
			}
			catch (OperationFailureException e)
			{
				e.PrintStackTrace();
				parentController.ErrorOccurred("Error Starting Inventory Scan", e);
			}
			return false;
		}
		/// <summary>
		/// Returns true only when a Connected reader accepted the stop request.
		/// </summary>
		public bool StopInventoryScan()
		{
			try
			{
				CBRFIDReader_Droid connectedReader = GetConnectedReader();
				if (connectedReader != null)
				{
					connectedReader.ZebraRfidReader.Actions.Inventory.Stop();
					return true;
				}
			}
			catch (InvalidUsageException e)
			{
				e.PrintStackTrace();
			}
			catch (OperationFailureException e)
			{
				e.PrintStackTrace();
				parentController.ErrorOccurred("Error Starting Inventory Scan", e);
			}
			return false;
		}
		#endregion
		#region Proximity Scanning
		/// <summary>
		/// Locates tags matching tagPattern on the connected reader; the distances come back in the
		/// read events as RelativeDistance.
		/// </summary>
		public bool StartProximityScan(string tagPattern)
		{
			try
			{
				CBRFIDReader_Droid connectedReader = GetConnectedReader();
				if (connectedReader != null)
					connectedReader.ZebraRfidReader.Actions.TagLocationing.Perform(tagPattern, null, null);
				return true;
			}
			catch (InvalidUsageException e)
			{
				e.PrintStackTrace();
			}
			catch (OperationFailureException e)
			{
				e.PrintStackTrace();
				parentController.ErrorOccurred("Error Starting Proximity Scan", e);
			}
			return false;
		}
		/// <summary>
		/// Returns true only when a Connected reader accepted the stop request.
		/// </summary>
		public bool StopProximityScan()
		{
			try
			{
				CBRFIDReader_Droid connectedReader = GetConnectedReader();
				if (connectedReader != null)
				{
					connectedReader.ZebraRfidReader.Actions.TagLocationing.Stop();
					return true;
				}
			}
			catch (InvalidUsageException e)
			{
				e.PrintStackTrace();
			}
			catch (OperationFailureException e)
			{
				e.PrintStackTrace();
				parentController.ErrorOccurred("Error Stopping Inventory Scan", e);
			}
			return false;
		}
		#endregion
		#region IRfidEventsListener Implementation
		/// <summary>
		/// Read events are dropped when no reader is Connected at the time they arrive.
		/// </summary>
		public void EventReadNotify(RfidReadEvents readEvent)
		{
			CBRFIDReader_Droid connectedReader = GetConnectedReader();
			if (connectedReader == null)
				return;
			TagData[] myTags = connectedReader.ZebraRfidReader.Actions.GetReadTags(100); //Max number of tags to read off the chip
			if (myTags != null)
			{
				List<CBRFIDTagData> tags = new List<CBRFIDTagData>();
				foreach (TagData tag in myTags)
				{
                    int proximity;
					// -1 means no distance when a tag has no LocationInfo; missing OpStatus or
					// OpCode also become -1 below.
					if (tag.LocationInfo == null)
						proximity = -1;
					else
						proximity = tag.LocationInfo.RelativeDistance;
					tags.Add(new CBRFIDTagData
					{
						TagId = tag.TagID,
						TagSeenCount = (int)tag.TagSeenCount,
						TimeStampAsString = tag.TagEventTimeStamp != null ? tag.TagEventTimeStamp.ConvertTimetoString() : null,
						PeakRSSI = tag.PeakRSSI,
						OperationStatus = tag.OpStatus != null ? (int)tag.OpStatus.Ordinal : -1,
						OperationCode = tag.OpCode != null ? (int)tag.OpCode.Ordinal : -1,
						NumberOfWords = tag.NumberOfWords,
						MemoryBankDataOffset = tag.MemoryBankDataOffset,
						MemoryBankDataAllocatedSize = tag.MemoryBankDataAllocatedSize,
						MemoryBankData = tag.MemoryBankData,
						RelativeDistance = proximity
					});
				}
				// The whole batch goes to the controller in one call, in the order GetReadTags
				// returned it.
				parentController.TagRead(tags);
			}
		}
		/// <summary>
		/// Pressing and releasing the handheld trigger is passed to the controller, which decides
		/// what the trigger does.
		/// </summary>
		public void EventStatusNotify(RfidStatusEvents rfidStatusEvents)
		{
			if (rfidStatusEvents.StatusEventData.StatusEventType == STATUS_EVENT_TYPE.HandheldTriggerEvent)
			{
				if (rfidStatusEvents.StatusEventData.HandheldTriggerEventData.HandheldEvent == HANDHELD_TRIGGER_EVENT_TYPE.HandheldTriggerPressed)
					parentController.TriggerPressed();
				if (rfidStatusEvents.StatusEventData.HandheldTriggerEventData.HandheldEvent == HANDHELD_TRIGGER_EVENT_TYPE.HandheldTriggerReleased)
					parentController.TriggerReleased();
			}
			else if (rfidStatusEvents.StatusEventData.StatusEventType == STATUS_EVENT_TYPE.OperationEndSummaryEvent)
			{
				var totalRead = rfidStatusEvents.StatusEventData.OperationEndSummaryData.TotalRounds;
				var totalTags = rfidStatusEvents.StatusEventData.OperationEndSummaryData.TotalTags;
				// Dividing by 1000 turns 2,500,000 into 2500.
				var timeTaken = rfidStatusEvents.StatusEventData.OperationEndSummaryData.TotalTimeuS / 1000;
			}
			else if (rfidStatusEvents.StatusEventData.StatusEventType == STATUS_EVENT_TYPE.DisconnectionEvent)
			{
				// A disconnection marks the reader Error rather than Disconnected, so
				// GetConnectedReader stops returning it and scans do nothing until it reconnects.
				CBRFIDReader_Droid connectedReader = GetConnectedReader();
				if (connectedReader != null)
				{
					connectedReader.ConnectionStatus = CBRFIDReader.ConnectionState.Error;
					parentController.ConnectionStateChanged(connectedReader);
					parentController.ErrorOccurred("Reader Disconnected", null);
				}
			}
		}
		#endregion
	}
}

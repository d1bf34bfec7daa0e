/*
 * Keeps two lists of audio devices, capture and render, in step with the system by running one
 * WinRT DeviceWatcher per device class and handling its Added, Removed, Updated and
 * EnumerationCompleted events. Start creates the watchers and subscribes to the static MediaDevice
 * default-device events; Cancel detaches and stops them, and relies on Start having run first.
 * Every handler runs under the cynotor.ng.synchronization lock. The add, remove, enumeration and
 * default-change handlers can pass a lambda to cynotor.ng.threadpool.StartThread that takes the
 * same lock and raises CaptureDeviceCollectionModified or RenderDeviceCollectionModified. Each
 * stored entry is flagged by comparing its Id with the current Communications-role default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cynotor.Ng.LogTrace;
using Windows.Devices.Enumeration;
using Cynotor.Ng.ThreadPool;
using Windows.Media.Devices;
using Windows.Foundation;
using System.Runtime.InteropServices.WindowsRuntime;

namespace WinRTBase.Code.AudioHardware
{
	/// <summary>
	/// Single-instance class: the private constructor leaves Instance as the only object.
	/// </summary>
	public class AudioDeviceManager
	{
		/// <summary>
		/// Both delegates have the shape of EventHandler, but this class raises them with itself as
		/// sender and null EventArgs, so handlers must not read e.
		/// </summary>
		public delegate void CaptureDeviceCollectionModifiedEventHandler(object sender, EventArgs e);
		public delegate void RenderDeviceCollectionModifiedEventHandler(object sender, EventArgs e);

		/// <summary>
		/// Built when the class is first used; the lists exist from then on, but the watchers run
		/// only after Start.
		/// </summary>
		public static readonly AudioDeviceManager Instance = new AudioDeviceManager();

		/// <summary>
		/// Null until Start runs; Cancel dereferences both watcher fields without a check, so
		/// Cancel before Start throws NullReferenceException.
		/// </summary>
		private DeviceWatcher _CapturDevicesWatcher;
		private DeviceWatcher _RenderDevicesWatcher;

		/// <summary>
		/// Changed only by the watcher handlers, under the lock. Added appends without a duplicate
		/// check, so one Id can appear more than once.
		/// </summary>
		public List<DeviceInfo> CaptureDevices { get; private set; }
		public List<DeviceInfo> RenderDevices { get; private set; }

		public event CaptureDeviceCollectionModifiedEventHandler CaptureDeviceCollectionModified;
		public event RenderDeviceCollectionModifiedEventHandler RenderDeviceCollectionModified;

		private AudioDeviceManager()
		{
			using (CLogTrace.FunctionEntry(0, null, ".ctor"))
			{
				// The lists are created here and only the handlers change their contents, so the
				// LINQ lookups in the handlers never see a null list.
				CaptureDevices = new List<DeviceInfo>();
				RenderDevices = new List<DeviceInfo>();
			}
		}

		public void Start()
		{
			using (CLogTrace.FunctionEntry(0, null, "Start"))
			{
				// Handlers are attached before Start so that no Added event from the initial
				// enumeration is missed. The watcher reports devices that already exist through
				// Added and then raises EnumerationCompleted.
				_CapturDevicesWatcher = DeviceInformation.CreateWatcher(DeviceClass.AudioCapture);
				_CapturDevicesWatcher.Added += CaptureDevicesWatcher_DeviceAdded;
				_CapturDevicesWatcher.Removed += CaptureDevicesWatcher_DeviceRemoved;
				_CapturDevicesWatcher.Updated += CaptureDevicesWatcher_DeviceUpdated;
				_CapturDevicesWatcher.EnumerationCompleted += CaptureDevicesWatcher_DeviceEnumerationCompleted;
				_CapturDevicesWatcher.Start();

				_RenderDevicesWatcher = DeviceInformation.CreateWatcher(DeviceClass.AudioRender);
				_RenderDevicesWatcher.Added += RenderDevicesWatcher_DeviceAdded;
				_RenderDevicesWatcher.Removed += RenderDevicesWatcher_DeviceRemoved;
				_RenderDevicesWatcher.Updated += RenderDevicesWatcher_DeviceUpdated;
				_RenderDevicesWatcher.EnumerationCompleted += RenderDevicesWatcher_DeviceEnumerationCompleted;
				_RenderDevicesWatcher.Start();

				// These static events are subscribed on every call to Start. A second Start
				// without Cancel attaches the handlers again and replaces the watcher fields.
				MediaDevice.DefaultAudioRenderDeviceChanged += MediaDevice_DefaultAudioRenderDeviceChanged;
				MediaDevice.DefaultAudioCaptureDeviceChanged += MediaDevice_DefaultAudioCaptureDeviceChanged;
			}
		}

		public void Cancel()
		{
			using (CLogTrace.FunctionEntry(0, null, "Cancel"))
			{
				// Handlers are detached before Stop, so watcher events raised after this point do
				// not reach the lists. The watcher objects stay in the fields after Cancel.
				_CapturDevicesWatcher.Added -= CaptureDevicesWatcher_DeviceAdded;
				_CapturDevicesWatcher.Removed -= CaptureDevicesWatcher_DeviceRemoved;
				_CapturDevicesWatcher.Updated -= CaptureDevicesWatcher_DeviceUpdated;
				_CapturDevicesWatcher.EnumerationCompleted -= CaptureDevicesWatcher_DeviceEnumerationCompleted;

				_RenderDevicesWatcher.Added -= RenderDevicesWatcher_DeviceAdded;
				_RenderDevicesWatcher.Removed -= RenderDevicesWatcher_DeviceRemoved;
				_RenderDevicesWatcher.Updated -= RenderDevicesWatcher_DeviceUpdated;
				_RenderDevicesWatcher.EnumerationCompleted -= RenderDevicesWatcher_DeviceEnumerationCompleted;

				_CapturDevicesWatcher.Stop();
				_RenderDevicesWatcher.Stop();

				MediaDevice.DefaultAudioRenderDeviceChanged -= MediaDevice_DefaultAudioRenderDeviceChanged;
				MediaDevice.DefaultAudioCaptureDeviceChanged -= MediaDevice_DefaultAudioCaptureDeviceChanged;
			}
		}

		public string GetDefaultRenderDeviceId()
		{
			using (CLogTrace.FunctionEntry(0, null, "GetDefaultRenderDeviceId"))
			{
				// Only the Communications role is queried. The default flag stored with each entry
				// and the default checks in the removal handlers therefore refer to that role
				// only.
				return MediaDevice.GetDefaultAudioRenderId(AudioDeviceRole.Communications);
			}
		}

		public string GetDefaultCaptureDeviceId()
		{
			using (CLogTrace.FunctionEntry(0, null, "GetDefaultCaptureDeviceId"))
			{
				return MediaDevice.GetDefaultAudioCaptureId(AudioDeviceRole.Communications);
			}
		}

		private void MediaDevice_DefaultAudioCaptureDeviceChanged(object sender, DefaultAudioCaptureDeviceChangedEventArgs args)
		{
			lock (cynotor.ng.synchronization)
			{
				using (CLogTrace.FunctionEntry(0, null, "MediaDevice_DefaultAudioCaptureDeviceChanged"))
				{
					cynotor.ng.logtrace.TraceFunctionParameter(0, "Id  ", args.Id);
					cynotor.ng.logtrace.TraceFunctionParameter(0, "Role", args.Role);

					if (args.Id == string.Empty)
					{
						cynotor.ng.logtrace.Trace("No default CaptureDevice available");
					}
					else
					{
						// The first captured device with this Id is named, or none if it is not in
						// the list; an empty Id means the system has no default and is handled above.
						cynotor.ng.logtrace.Trace("Default CaptureDevice: {0}", CaptureDevices.Where(x => x.Id == args.Id).Select(x => x.Name).FirstOrDefault());
					}

					// Only a Communications-role change notifies listeners; changes for other
					// roles are only logged. The default flags already stored in CaptureDevices
					// are not changed here.
					if (args.Role == AudioDeviceRole.Communications)
					{
						// The lambda takes the same lock before raising the event. If it runs on
						// another thread, it waits until this handler releases the lock. Because
						// the C# lock is reentrant, a run on this same thread proceeds at once.
						cynotor.ng.threadpool.StartThread(
							"DefaultCaptureDeviceChanged",
							() =>
							{
								lock (cynotor.ng.synchronization)
								{
									using (CLogTrace.FunctionEntry(0, null, "MediaDevice_DefaultAudioCaptureDeviceChanged"))
									{
										if (CaptureDeviceCollectionModified != null)
										{
											CaptureDeviceCollectionModified(this, null);
										}
									}
								}
							});
					}
				}
			}
		}

		private void MediaDevice_DefaultAudioRenderDeviceChanged(object sender, DefaultAudioRenderDeviceChangedEventArgs args)
		{
			lock (cynotor.ng.synchronization)
			{
				using (CLogTrace.FunctionEntry(0, null, "MediaDevice_DefaultAudioRenderDeviceChanged"))
				{
					cynotor.ng.logtrace.TraceFunctionParameter(0, "Id  ", args.Id);
					cynotor.ng.logtrace.TraceFunctionParameter(0, "Role", args.Role);

					if (args.Id == string.Empty)
					{
						cynotor.ng.logtrace.Trace("No default RenderDevice available");
					}
					else
					{
						cynotor.ng.logtrace.Trace("Default RenderDevice: {0}", RenderDevices.Where(x => x.Id == args.Id).Select(x => x.Name).FirstOrDefault());
					}

					// As in the capture handler, only the Communications role leads to
					// RenderDeviceCollectionModified, and the stored render default flags stay as
					// they were.
					if (args.Role == AudioDeviceRole.Communications)
					{
						cynotor.ng.threadpool.StartThread(
							"DefaultRenderDeviceChanged",
							() =>
							{
								lock (cynotor.ng.synchronization)
								{
									using (CLogTrace.FunctionEntry(0, null, "MediaDevice_DefaultAudioRenderDeviceChanged"))
									{
										if (RenderDeviceCollectionModified != null)
										{
											RenderDeviceCollectionModified(this, null);
										}
									}
								}
							});
					}
				}
			}
		}

		/// <summary>
		/// Listeners get one more notification after the initial pass, on top of the one raised for
		/// each device by Added.
		/// </summary>
		private void RenderDevicesWatcher_DeviceEnumerationCompleted(DeviceWatcher sender, object args)
		{
			lock (cynotor.ng.synchronization)
			{
				using (CLogTrace.FunctionEntry(0, null, "RenderDevicesWatcher_DeviceEnumerationCompleted"))
				{
					cynotor.ng.threadpool.StartThread(
						"RenderDevicesWatcher_DeviceEnumerationCompleted",
						() =>
						{
							lock (cynotor.ng.synchronization)
							{
								using (CLogTrace.FunctionEntry(0, null, "RenderDevicesWatcher_DeviceEnumerationCompleted"))
								{
									if (RenderDeviceCollectionModified != null)
									{
										RenderDeviceCollectionModified(this, null);
									}
								}
							}
						});
				}
			}
		}

		private void RenderDevicesWatcher_DeviceUpdated(DeviceWatcher sender, DeviceInformationUpdate args)
		{
			lock (cynotor.ng.synchronization)
			{
				using (CLogTrace.FunctionEntry(0, null, "RenderDevicesWatcher_DeviceUpdated"))
				{
					// The updated device may be in the list more than once or not at all. The update
					// itself is only logged; the list entry is left unchanged.
					cynotor.ng.logtrace.TraceFunctionParameter(0, "Name", RenderDevices.Where(x => x.Id == args.Id).Select(x => x.Name).FirstOrDefault());
					CLogTrace.Instance.Log("Audio device update received for Render device: {0}", args.Id);
				}
			}
		}

		private void RenderDevicesWatcher_DeviceRemoved(DeviceWatcher sender, DeviceInformationUpdate args)
		{
			lock (cynotor.ng.synchronization)
			{
				using (CLogTrace.FunctionEntry(0, null, "RenderDevicesWatcher_DeviceRemoved"))
				{
					cynotor.ng.logtrace.TraceFunctionParameter(0, "Name", RenderDevices.Where(x => x.Id == args.Id).Select(x => x.Name).FirstOrDefault());

					// Becomes true if the Id of any matching entry equals the Communications
					// default at the moment it is checked.
					var isDefaultDeviceOut = false;
					// Matches are collected first and removed in a second loop. Removing from
					// RenderDevices inside the foreach would make the enumerator throw
					// InvalidOperationException.
					var rmRenderDevices = new List<DeviceInfo>();

					foreach (var d in RenderDevices)
					{
						if (d.Id == args.Id)
						{
							rmRenderDevices.Add(d);

							// Notice that we are overwriting the value isDefaultDeviceOut
							// In case there are many copies of the device in the list (that may be the case)
							// We use the current default id reported by the system. We may fail, but its not a big deal as we will
							// be get a change event when a new device becomes the default device.

							if (d.Id == GetDefaultRenderDeviceId())
							{
								isDefaultDeviceOut = true;
							}
						}
					}

					foreach (var d in rmRenderDevices)
					{
						RenderDevices.Remove(d);

						// A saved render selection that names the departed device is reset to an
						// empty string, so the setting no longer holds that Id.
						if (Settings.RenderDeviceId == d.Id)
						{
							Settings.RenderDeviceId = "";
						}
					}


					// Example: RenderDevices holds two entries with Id "A" and the default is "A".
					// Both entries are removed, the flag becomes true, and no event is raised
					// here. For that case the only notification then comes from
					// MediaDevice_DefaultAudioRenderDeviceChanged, if it fires with the
					// Communications role. Removing a non-default device raises the event at once.
					if (isDefaultDeviceOut == false)
					{
						cynotor.ng.threadpool.StartThread(
							"RenderDevicesWatcher_DeviceRemoved",
							() =>
							{
								lock (cynotor.ng.synchronization)
								{
									using (CLogTrace.FunctionEntry(0, null, "RenderDevicesWatcher_DeviceRemoved"))
									{
										if (RenderDeviceCollectionModified != null)
										{
											RenderDeviceCollectionModified(this, null);
										}
									}
								}
							});
					}
				}
			}
		}

		private void RenderDevicesWatcher_DeviceAdded(DeviceWatcher sender, DeviceInformation args)
		{
			lock (cynotor.ng.synchronization)
			{
				using (CLogTrace.FunctionEntry(0, null, "RenderDevicesWatcher_DeviceAdded"))
				{
					cynotor.ng.logtrace.TraceFunctionParameter(0, "Name      ", args.Name);
					cynotor.ng.logtrace.TraceFunctionParameter(0, "Id        ", args.Id);
					cynotor.ng.logtrace.TraceFunctionParameter(0, "IsDefault ", args.IsDefault);
					cynotor.ng.logtrace.TraceFunctionParameter(0, "IsEnabled ", args.IsEnabled);

					// The default Id is read on every Added. The flag records the default as it
					// stands when the device arrives, and a later default change does not update
					// it.
					if (GetDefaultRenderDeviceId() == args.Id)
					{
						RenderDevices.Add(new DeviceInfo(args.Id, args.Name, true));
					}
					else
					{
						RenderDevices.Add(new DeviceInfo(args.Id, args.Name, false));
					}

					// One notification is raised for each added device, including each device
					// reported during the initial enumeration.
					cynotor.ng.threadpool.StartThread(
						"RenderDevicesWatcher_DeviceAdded",
						() =>
						{
							lock (cynotor.ng.synchronization)
							{
								using (CLogTrace.FunctionEntry(0, null, "RenderDevicesWatcher_DeviceAdded"))
								{
									if (RenderDeviceCollectionModified != null)
									{
										RenderDeviceCollectionModified(this, null);
									}
								}
							}
						});
				}
			}
		}

		/// <summary>
		/// Mirrors the render handler: one extra capture notification is raised once the initial
		/// enumeration has finished.
		/// </summary>
		private void CaptureDevicesWatcher_DeviceEnumerationCompleted(DeviceWatcher sender, object args)
		{
			lock (cynotor.ng.synchronization)
			{
				using (CLogTrace.FunctionEntry(0, null, "CaptureDevicesWatcher_DeviceEnumerationCompleted"))
				{
					cynotor.ng.threadpool.StartThread(
						"CaptureDevicesWatcher_DeviceEnumerationCompleted",
						() =>
						{
							lock (cynotor.ng.synchronization)
							{
								using (CLogTrace.FunctionEntry(0, null, "CaptureDevicesWatcher_DeviceEnumerationCompleted"))
								{
									if (CaptureDeviceCollectionModified != null)
									{
										CaptureDeviceCollectionModified(this, null);
									}
								}
							}
						});
				}
			}
		}

		private void CaptureDevicesWatcher_DeviceUpdated(DeviceWatcher sender, DeviceInformationUpdate args)
		{
			lock (cynotor.ng.synchronization)
			{
				using (CLogTrace.FunctionEntry(0, null, "CaptureDevicesWatcher_DeviceUpdated"))
				{
					// The updated device may be in the list more than once or not at all. The update
					// itself is only logged; the list entry is left unchanged.
					cynotor.ng.logtrace.TraceFunctionParameter(0, "Name", CaptureDevices.Where(x => x.Id == args.Id).Select(x => x.Name).FirstOrDefault());
					CLogTrace.Instance.Log("Audio device update received for Capture device: {0}", args.Id);
				}
			}
		}

		private void CaptureDevicesWatcher_DeviceRemoved(DeviceWatcher sender, DeviceInformationUpdate args)
		{
			lock (cynotor.ng.synchronization)
			{
				using (CLogTrace.FunctionEntry(0, null, "CaptureDevicesWatcher_DeviceRemoved"))
				{
					cynotor.ng.logtrace.TraceFunctionParameter(0, "Id        ", args.Id);
					cynotor.ng.logtrace.TraceFunctionParameter(0, "Properties", args.Properties);
					// Unlike the render handler, this one also traces the removed Id and the
					// update's property set. The name lookup yields null if no entry matches.
					cynotor.ng.logtrace.TraceFunctionParameter(0, "Name      ", CaptureDevices.Where(x => x.Id == args.Id).Select(x => x.Name).FirstOrDefault());

					var isDefaultDeviceOut = false;
					// Collected separately for the same reason as in the render handler: the list
					// cannot change during its own foreach.
					var rmCaptureDevices = new List<DeviceInfo>();

					foreach (var d in CaptureDevices)
					{
						if (d.Id == args.Id)
						{
							rmCaptureDevices.Add(d);

							// Notice that we are overwriting the value isDefaultDeviceOut
							// In case there are many copies of the device in the list (that may be the case)
							// We use the current default id reported by the system. We may fail, but its not a big deal as we will
							// be get a change event when a new device becomes the default device.

							if (d.Id == GetDefaultCaptureDeviceId())
							{
								isDefaultDeviceOut = true;
							}
						}
					}

					foreach (var d in rmCaptureDevices)
					{
						CaptureDevices.Remove(d);

						// A saved capture selection that names the departed device is reset to an
						// empty string.
						if (Settings.CaptureDeviceId == d.Id)
						{
							Settings.CaptureDeviceId = "";
						}
					}

					// If any removed entry was the Communications default, no event is raised
					// here. Listeners then depend on MediaDevice_DefaultAudioCaptureDeviceChanged
					// for that case.
					if (isDefaultDeviceOut == false)
					{
						cynotor.ng.threadpool.StartThread(
							"CaptureDevicesWatcher_DeviceRemoved",
							() =>
							{
								lock (cynotor.ng.synchronization)
								{
									using (CLogTrace.FunctionEntry(0, null, "CaptureDevicesWatcher_DeviceRemoved"))
									{
										if (CaptureDeviceCollectionModified != null)
										{
											CaptureDeviceCollectionModified(this, null);
										}
									}
								}
							});
					}
				}
			}
		}

		private void CaptureDevicesWatcher_DeviceAdded(DeviceWatcher sender, DeviceInformation args)
		{
			lock (cynotor.ng.synchronization)
			{
				using (CLogTrace.FunctionEntry(0, null, "CaptureDevicesWatcher_DeviceAdded"))
				{
					cynotor.ng.logtrace.TraceFunctionParameter(0, "Name      ", args.Name);
					cynotor.ng.logtrace.TraceFunctionParameter(0, "Id        ", args.Id);
					cynotor.ng.logtrace.TraceFunctionParameter(0, "IsDefault ", args.IsDefault);
					cynotor.ng.logtrace.TraceFunctionParameter(0, "IsEnabled ", args.IsEnabled);

					// The third DeviceInfo argument is true only when the new Id equals the
					// current Communications capture default.
					if (GetDefaultCaptureDeviceId() == args.Id)
					{
						CaptureDevices.Add(new DeviceInfo(args.Id, args.Name, true));
					}
					else
					{
						CaptureDevices.Add(new DeviceInfo(args.Id, args.Name, false));
					}

					// Raised after the entry has been appended, so listeners that take the lock
					// see the new entry.
					cynotor.ng.threadpool.StartThread(
						"CaptureDevicesWatcher_DeviceAdded",
						() =>
						{
							lock (cynotor.ng.synchronization)
							{
								using (CLogTrace.FunctionEntry(0, null, "CaptureDevicesWatcher_DeviceAdded"))
								{
									if (CaptureDeviceCollectionModified != null)
									{
										CaptureDeviceCollectionModified(this, null);
									}
								}
							}
						});
				}
			}
		}
	}
}

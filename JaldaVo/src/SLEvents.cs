/*
 * Connects managed code to a native event source. SLEventHandler pins one SLEventsData object with
 * a GCHandle and passes that handle to an AllocEventHandler command, then reads a native handler
 * pointer back from the object. Later calls through m_pSLEventsCallback pass both pointers, with
 * the action written into the shared eEvent field first. Close sends the free request and releases
 * the handle, and HandleEvent re-raises incoming events to .NET subscribers.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms;
using System.ServiceModel;


using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace JaldaVo
{
	/// <summary>
	/// Parameter block shared with native code: an event kind plus one slot each for a pointer, an
	/// integer, a string and an object.
	/// </summary>
	public class SLEventsData
	{
		public enum SLEvent
		{
			eSLEventNone,
			eSLEventAllocHandler,
			eSLEventFreeHandler,
			eSLEventRequestRoomchanged,
			eSLEventRoomChanged,
		};

		public SLEventsData.SLEvent eEvent;
		public IntPtr m_IntPtrParm = new IntPtr(0);
		public int m_intParm;
		public string m_stringParm = "";
		public object m_objectParm;


		public SLEventsData()
		{
			eEvent = SLEvent.eSLEventNone;
			m_intParm = 0;
			m_IntPtrParm = new IntPtr(0);
			m_stringParm = "";
			m_objectParm = null;
		}

	};

	public class SLEventHandler : IDisposable
	{
		public delegate void SLEventsCallback(Int64 pClass, Int64 pData);
		public enum SLRequestEvents
		{
			eRequestEventsRoomChanged,
		};
		public event System.EventHandler SLEventsHandler;



		/// <summary>
		/// This class only ever sets this to null, so until other code assigns it, RequestEvents
		/// and Close make no native call.
		/// </summary>
		public SLEventHandler.SLEventsCallback m_pSLEventsCallback = null;
		Int64 m_pEventHandlerM;
		Int64 m_pCallbackData;

		SLEventsData _data;
		/// <summary>
		/// Keeps _data reachable and gives it a stable handle value, which must stay allocated
		/// while native code may use m_pCallbackData.
		/// </summary>
		System.Runtime.InteropServices.GCHandle m_CallbackData_gch;

		public SLEventHandler()
		{
			m_pEventHandlerM = 0;
			m_pCallbackData = 0;

			_data = new SLEventsData();
			_data.eEvent = SLEventsData.SLEvent.eSLEventAllocHandler;
			_data.m_objectParm = this;

			m_CallbackData_gch = System.Runtime.InteropServices.GCHandle.Alloc(_data);
			m_pCallbackData = (Int64)System.Runtime.InteropServices.GCHandle.ToIntPtr(m_CallbackData_gch);

			SLCommandArgs cm_args = new SLCommandArgs(SLRoutedEventCommands.AllocEventHandler, _data);
			SLAction ac_data = new SLAction();
			ac_data.DoAction(cm_args);

			/* Now we should have IntPtr parameter back from c++ callback */
			m_pEventHandlerM = (Int64)_data.m_IntPtrParm;
		}

		public virtual void Dispose()
		{
			this.Close();
		}

		~SLEventHandler()
		{
			this.Close();
		}

		/// <summary>
		/// Repeat calls do nothing, because the pointers are zeroed after use, so Dispose followed
		/// by the finalizer frees the handle once.
		/// </summary>
		private void Close()
		{

			if ((m_pSLEventsCallback != null) && (m_pEventHandlerM != 0) && (m_pCallbackData != 0))
			{
				// The callback gets no event argument and reads the action from _data through the
				// handle, so eEvent must be set before the call.
				_data.eEvent = SLEventsData.SLEvent.eSLEventFreeHandler;
				m_pSLEventsCallback(m_pEventHandlerM, m_pCallbackData);
				m_pSLEventsCallback = null;
				m_pEventHandlerM = 0;
			}

			if (m_pCallbackData != 0)
			{
				m_CallbackData_gch.Free();
				m_pCallbackData = 0;
			}
		}

		public void RequestEvents(SLRequestEvents eRequestEvent)
		{
			SLEventsData.SLEvent e = SLEventsData.SLEvent.eSLEventNone;

			// Only eRequestEventsRoomChanged maps to a native event; any other value leaves e at
			// eSLEventNone and nothing is sent.
			switch (eRequestEvent)
			{
				case SLRequestEvents.eRequestEventsRoomChanged:
					e = SLEventsData.SLEvent.eSLEventRequestRoomchanged;
					break;
			}

			if ((m_pSLEventsCallback != null) && (m_pEventHandlerM != 0) && (m_pCallbackData != 0) && (e != SLEventsData.SLEvent.eSLEventNone))
			{
				_data.eEvent = e;
				m_pSLEventsCallback(m_pEventHandlerM, m_pCallbackData);
			}
		}

		public void HandleEvent(SLEventsData eventData)
		{
			System.EventArgs e = new System.EventArgs();
			if (SLEventsHandler != null) { SLEventsHandler((System.Object)eventData, e); }
		}

	};


}

/*
 * Base class for loaders that load database objects and then resolve their standard and parsed
 * dependencies. Subclasses supply each of those stages, plus saving to a stream, clearing and
 * disposal. Handlers for all ten events are kept in one synchronized EventHandlerSet, with each
 * event separated by its own static key object, and subclasses raise them only through the
 * protected On* methods. The class also turns a load stage into localized present and continuous
 * phrases through LoadActionHelper. It saves to a named file by opening a stream for the abstract
 * Save(Stream), and it holds the owning engine, which can be replaced after construction.
 */
using System;
using System.Data;
using System.IO;
using System.Resources;

using ZalriLio.Legacy.ProgressTasks;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.Util;

namespace ZalriLio.DependencyViewer.Engine
{
	public abstract class AbstractDependencyLoader : IDependencyLoader
	{
		/// <summary>
		/// Finds the resources named after this type in its assembly; the string constants below
		/// are resource names, and GetString returns the localized text for them.
		/// </summary>
		private static readonly ResourceManager s_Resources = new ResourceManager(typeof(AbstractDependencyLoader));
		
		/// <summary>
		/// Engine given to the constructor and replaceable later through SetOwner; subclasses read
		/// it through Owner.
		/// </summary>
		private DependencyViewerEngine m_Owner;
		
		private const string ERR_CANNOTPERFORMACTION = "ERR_CANNOTPERFORMACTION";
		private const string ERR_SHOULDNEVERHAPPEN = "ERR_SHOULDNEVERHAPPEN";
		
		private const string ERR_CANNOTRESOLVESTANDARD = "ERR_CANNOTRESOLVESTANDARD";
		private const string ERR_CANNOTRESOLVEPARSED = "ERR_CANNOTRESOLVEPARSED";
		
		private const string PRESENT_LOADOBJECTS = "PRESENT_LOADOBJECTS";
		private const string PRESENT_RESOLVESTANDARD = "PRESENT_RESOLVESTANDARD";
		private const string PRESENT_RESOLVEPARSED = "PRESENT_RESOLVEPARSED";
		
		private const string CONTINUOUS_LOADOBJECTS = "CONTINUOUS_LOADOBJECTS";
		private const string CONTINUOUS_RESOLVESTANDARD = "CONTINUOUS_RESOLVESTANDARD";
		private const string CONTINUOUS_RESOLVEPARSED = "CONTINUOUS_RESOLVEPARSED";
		
		public abstract DependencyLoadStatus LoadStatus { get; }
		
		public abstract void LoadObjects ( LoadBehaviour behaviour );
		public abstract void ResolveStandardDependencies ( LoadBehaviour behaviour );
		public abstract void ResolveParsedDependencies ( LoadBehaviour behaviour );
		
		public abstract void ClearDependencies ( );
		
		public abstract void Save ( Stream target );
		
		protected readonly object m_Lock = new object ( );
		/// <summary>
		/// Single store for the handlers of every event; each accessor and On* method picks its
		/// entry by passing one of the static key objects below.
		/// </summary>
		private readonly EventHandlerSet m_EventHandlers = EventHandlerSet.Synchronized ( new EventHandlerSet ( ) );
		
		protected AbstractDependencyLoader ( DependencyViewerEngine owner )
		{
			m_Owner = owner;
		}
		
		#region Events
		
		/// <summary>
		/// Each key is a distinct object compared only by reference, so no two events share
		/// handlers; the keys are static, but the handlers stay per instance because each instance
		/// has its own set.
		/// </summary>
		private static readonly object s_ObjectLoadingStarted = new object ( );
		private static readonly object s_ObjectLoadingFinished = new object ( );
		private static readonly object s_ObjectLoadingFailed = new object ( );
		
		private static readonly object s_StandardResolutionStarted = new object ( );
		private static readonly object s_StandardResolutionFinished = new object ( );
		private static readonly object s_StandardResolutionFailed = new object ( );
		
		private static readonly object s_ParsedResolutionStarted = new object ( );
		private static readonly object s_ParsedResolutionFinished = new object ( );
		private static readonly object s_ParsedResolutionFailed = new object ( );
		
		private static readonly object s_Status = new object ( );
		
		public event EventHandler ObjectLoadingStarted {
			add {
				m_EventHandlers.AddHandler ( s_ObjectLoadingStarted, value );
			}
			remove {
				m_EventHandlers.RemoveHandler ( s_ObjectLoadingStarted, value );
			}
		}
		
		public event EventHandler ObjectLoadingFinished {
			add {
				m_EventHandlers.AddHandler ( s_ObjectLoadingFinished, value );
			}
			remove {
				m_EventHandlers.RemoveHandler ( s_ObjectLoadingFinished, value );
			}
		}
		
		public event ErrorEventHandler ObjectLoadingFailed {
			add {
				m_EventHandlers.AddHandler ( s_ObjectLoadingFailed, value );
			}
			remove {
				m_EventHandlers.RemoveHandler ( s_ObjectLoadingFailed, value );
			}
		}
		
		public event EventHandler StandardResolutionStarted {
			add {
				m_EventHandlers.AddHandler ( s_StandardResolutionStarted, value );
			}
			remove {
				m_EventHandlers.RemoveHandler ( s_StandardResolutionStarted, value );
			}
		}
		
		public event EventHandler StandardResolutionFinished {
			add {
				m_EventHandlers.AddHandler ( s_StandardResolutionFinished, value );
			}
			remove {
				m_EventHandlers.RemoveHandler ( s_StandardResolutionFinished, value );
			}
		}
		
		public event ErrorEventHandler StandardResolutionFailed {
			add {
				m_EventHandlers.AddHandler ( s_StandardResolutionFailed, value );
			}
			remove {
				m_EventHandlers.RemoveHandler ( s_StandardResolutionFailed, value );
			}
		}
		
		public event EventHandler ParsedResolutionStarted {
			add {
				m_EventHandlers.AddHandler ( s_ParsedResolutionStarted, value );
			}
			remove {
				m_EventHandlers.RemoveHandler ( s_ParsedResolutionStarted, value );
			}
		}
		
		public event EventHandler ParsedResolutionFinished {
			add {
				m_EventHandlers.AddHandler ( s_ParsedResolutionFinished, value );
			}
			remove {
				m_EventHandlers.RemoveHandler ( s_ParsedResolutionFinished, value );
			}
		}
		
		public event ErrorEventHandler ParsedResolutionFailed {
			add {
				m_EventHandlers.AddHandler ( s_ParsedResolutionFailed, value );
			}
			remove {
				m_EventHandlers.RemoveHandler ( s_ParsedResolutionFailed, value );
			}
		}
		
		public event StatusEventHandler Status {
			add {
				m_EventHandlers.AddHandler ( s_Status, value );
			}
			remove {
				m_EventHandlers.RemoveHandler ( s_Status, value );
			}
		}
		
		#endregion Events
		
		public virtual void Save ( string filename, bool forceOverwrite )
		{
			// With forceOverwrite true, FileMode.Create truncates an existing file; otherwise
			// CreateNew makes the open throw an IOException if the file exists. FileShare.None
			// keeps other openers out while writing, the buffer is 128 * 1024 = 131072 bytes, and
			// the using block closes the file even when Save(Stream) throws.
			using ( FileStream fileStream = new FileStream ( filename, ( forceOverwrite ? FileMode.Create : FileMode.CreateNew ), FileAccess.ReadWrite, FileShare.None, 128 * 1024 ) )
			{
				Save ( fileStream );
			}
		}
		
		/// <summary>
		/// Static-only helper: the private constructor prevents instances, and each method maps a
		/// LoadAction to a phrase from the outer class's resources.
		/// </summary>
		protected sealed class LoadActionHelper
		{
			private LoadActionHelper (  ) {}
			
			/// <summary>
			/// Present form of a stage; for example, LoadingObjects gives the resource string
			/// PRESENT_LOADOBJECTS, while NoAction or any other value throws
			/// ArgumentOutOfRangeException.
			/// </summary>
			public static string GetPresentLoadAction ( LoadAction action )
			{
				switch ( action )
				{
					case LoadAction.LoadingObjects:
						return s_Resources.GetString ( PRESENT_LOADOBJECTS );
					case LoadAction.ResolvingStandardDependencies:
						return s_Resources.GetString ( PRESENT_RESOLVESTANDARD );
					case LoadAction.ResolvingParsedDependencies:
						return s_Resources.GetString ( PRESENT_RESOLVEPARSED );
					default:
						throw new ArgumentOutOfRangeException ( "action" );
				}
			}
			
			/// <summary>
			/// Same mapping as GetPresentLoadAction but to the CONTINUOUS_ resource strings, with
			/// the same exception for NoAction.
			/// </summary>
			public static string GetContinuousLoadAction ( LoadAction action )
			{
				switch ( action )
				{
					case LoadAction.LoadingObjects:
						return s_Resources.GetString ( CONTINUOUS_LOADOBJECTS );
					case LoadAction.ResolvingStandardDependencies:
						return s_Resources.GetString ( CONTINUOUS_RESOLVESTANDARD );
					case LoadAction.ResolvingParsedDependencies:
						return s_Resources.GetString ( CONTINUOUS_RESOLVEPARSED );
					default:
						throw new ArgumentOutOfRangeException ( "action" );
				}
			}
		}
		
		/// <summary>
		/// NoAction is the zero value, so it is also the value of CurrentLoadAction until a
		/// subclass sets one.
		/// </summary>
		protected enum LoadAction
		{
			NoAction,
			LoadingObjects,
			ResolvingStandardDependencies,
			ResolvingParsedDependencies
		}
		
		/// <summary>
		/// Forwards to the abstract Dispose(bool) with true, so each subclass decides what to
		/// release.
		/// </summary>
		public void Dispose ( )
		{
			Dispose ( true );
		}
		
		protected virtual void OnObjectLoadingStarted ( )
		{
			m_EventHandlers.Fire ( s_ObjectLoadingStarted, this, EventArgs.Empty );
		}
		
		protected virtual void OnObjectLoadingFinished ( )
		{
			m_EventHandlers.Fire ( s_ObjectLoadingFinished, this, EventArgs.Empty );
		}
		
		/// <summary>
		/// Failures reach handlers as System.IO.ErrorEventArgs wrapping the exception, matching the
		/// ErrorEventHandler type of the three Failed events.
		/// </summary>
		protected virtual void OnObjectLoadingFailed ( Exception ex )
		{
			m_EventHandlers.Fire ( s_ObjectLoadingFailed, this, new ErrorEventArgs ( ex ) );
		}
		
		protected virtual void OnStandardResolutionStarted ( )
		{
			m_EventHandlers.Fire ( s_StandardResolutionStarted, this, EventArgs.Empty );
		}
		
		protected virtual void OnStandardResolutionFinished ( )
		{
			m_EventHandlers.Fire ( s_StandardResolutionFinished, this, EventArgs.Empty );
		}
		
		protected virtual void OnStandardResolutionFailed ( Exception ex )
		{
			m_EventHandlers.Fire ( s_StandardResolutionFailed, this, new ErrorEventArgs ( ex ) );
		}
		
		protected virtual void OnParsedResolutionStarted ( )
		{
			m_EventHandlers.Fire ( s_ParsedResolutionStarted, this, EventArgs.Empty );
		}
		
		protected virtual void OnParsedResolutionFinished ( )
		{
			m_EventHandlers.Fire ( s_ParsedResolutionFinished, this, EventArgs.Empty );
		}
		
		protected virtual void OnParsedResolutionFailed ( Exception ex )
		{
			m_EventHandlers.Fire ( s_ParsedResolutionFailed, this, new ErrorEventArgs ( ex ) );
		}
		
		/// <summary>
		/// The message and percent are passed unchanged into StatusEventArgs for the Status
		/// handlers.
		/// </summary>
		protected virtual void OnStatus ( string message, int percent )
		{
			m_EventHandlers.Fire ( s_Status, this, new StatusEventArgs ( message, percent ) );
		}
		
		protected void CheckLegalToPerformLoadAction ( LoadAction action )
		{
		}

        /// <summary>
        /// Stage currently in progress, visible only to this class and its subclasses; it starts as
        /// NoAction.
        /// </summary>
        protected LoadAction CurrentLoadAction { get; set; }

	    /// <summary>
	    /// Replaces the engine given at construction; Owner then returns whichever engine was set
	    /// last.
	    /// </summary>
	    internal virtual void SetOwner ( DependencyViewerEngine owner )
		{
			m_Owner = owner;
		}
		
		protected internal virtual DependencyViewerEngine Owner
		{
			get
			{
				return m_Owner;
			}
		}
		
		/// <summary>
		/// Subclasses release their resources here; the public Dispose always passes true.
		/// </summary>
		protected abstract void Dispose ( bool disposing );
	}
}

using System;

namespace Obratec.DataBinding
{
	/// <summary>
	/// Keeps a property of one binding source (the source) and a property of another (the sink)
	/// in step: a change raised for the source path is carried over by SourceToSink, a change of
	/// the sink path by SinkToSource, each only in the directions the sync was bound with.
	/// </summary>
	public abstract class BindingSync : IDisposable
	{
		private IBindingSource _source;
		private IBindingSource _sink;
		private string _sourcePath;
		private string _sinkPath;
		private bool _toSink;
		private bool _toSource;
		private bool _synchronizing;

		public IBindingSource Source
		{
			get { return _source; }
		}

		public IBindingSource Sink
		{
			get { return _sink; }
		}

		public string SourcePath
		{
			get { return _sourcePath; }
		}

		public string SinkPath
		{
			get { return _sinkPath; }
		}

		/// <summary>
		/// Joins the two properties; with toSink the sink takes the source's value at once.
		/// </summary>
		public void Bind(IBindingSource source, string sourcePath, IBindingSource sink, string sinkPath, bool toSink, bool toSource)
		{
			_source = source;
			_sourcePath = sourcePath;
			_sink = sink;
			_sinkPath = sinkPath;
			_toSink = toSink;
			_toSource = toSource;
			if (_toSink)
			{
				_source.PropertyChanged += new ChangedEventHandler(Source_PropertyChanged);
				Synchronize(true);
			}
			if (_toSource)
				_sink.PropertyChanged += new ChangedEventHandler(Sink_PropertyChanged);
		}

		/// <summary>
		/// The value at the source path.
		/// </summary>
		protected object SourceValue
		{
			get { return _source[_sourcePath]; }
			set { _source[_sourcePath] = value; }
		}

		/// <summary>
		/// The value at the sink path.
		/// </summary>
		protected object SinkValue
		{
			get { return _sink[_sinkPath]; }
			set { _sink[_sinkPath] = value; }
		}

		/// <summary>
		/// Carries the source's value to the sink; false when nothing was carried.
		/// </summary>
		protected abstract bool SourceToSink();

		/// <summary>
		/// Carries the sink's value to the source; false when nothing was carried.
		/// </summary>
		protected abstract bool SinkToSource();

		private static bool Concerns(string changedPath, string boundPath)
		{
			return changedPath == boundPath || boundPath.StartsWith(changedPath + ".") || changedPath.StartsWith(boundPath + ".");
		}

		private void Source_PropertyChanged(IBindingSource sender, string propertyPath, EventArgs arguments)
		{
			if (Concerns(propertyPath, _sourcePath))
				Synchronize(true);
		}

		private void Sink_PropertyChanged(IBindingSource sender, string propertyPath, EventArgs arguments)
		{
			if (Concerns(propertyPath, _sinkPath))
				Synchronize(false);
		}

		/// <summary>
		/// Carries one value; the change this raises on the other side is not carried back.
		/// </summary>
		protected bool Synchronize(bool toSink)
		{
			lock (this)
			{
				if (_synchronizing)
					return false;
				_synchronizing = true;
				try
				{
					return toSink ? SourceToSink() : SinkToSource();
				}
				finally
				{
					_synchronizing = false;
				}
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Stops listening to both sides.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (_source != null)
				_source.PropertyChanged -= new ChangedEventHandler(Source_PropertyChanged);
			if (_sink != null)
				_sink.PropertyChanged -= new ChangedEventHandler(Sink_PropertyChanged);
		}
	}

	/// <summary>
	/// Copies the value as it is.
	/// </summary>
	public class ValueBindingSync : BindingSync
	{
		protected override bool SourceToSink()
		{
			SinkValue = SourceValue;
			return true;
		}

		protected override bool SinkToSource()
		{
			SourceValue = SinkValue;
			return true;
		}
	}
}

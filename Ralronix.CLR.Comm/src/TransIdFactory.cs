namespace Ralronix.CLR.Comm
{
	/// <summary>
	/// Returns a locally unique trans id by
	/// keeping its counter between calls.
	/// </summary>
	public class TransIdFactory
	{
		public int Next
		{
			get
			{
				return _nNext++;
			}
		}

		public void Reset()
		{
			_nNext = 1;
			return;
		}

		private int _nNext = 1;
	}
}

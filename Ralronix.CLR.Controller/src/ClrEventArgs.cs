using System;
using Ralronix.CLR.Comm;
using Ralronix.CLR.Core;

namespace Ralronix.CLR.Controller
{
	/// <summary>
	/// Event Args type
	/// </summary>
	public class ClrEventArgs : EventArgs
	{
    	///<summary>Transaction ID</summary>
		public int TransID = 0;
    	///<summary>Successful or not</summary>
		public bool Success = true;
    	///<summary>The Clr Code</summary>
		public ClrCode Code = ClrCode.UNDEFINED;
    	///<summary>Transaction error</summary>
		public TxnError Error = new TxnError(ClrError.NoError, ClrController.ErrorLookup(ClrError.NoError));

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="txn">The transaction from which to extract information.</param>
		public ClrEventArgs(ClrTransaction txn)
		{
			// Error keeps its -10000 default unless the transaction carries a TxnError payload.
			Success = txn.Success;
			TransID = txn.TransID;
			Code = txn.ClrCode;
			if (txn is ClrTransaction<TxnError>)
			{
				Error = ((ClrTransaction<TxnError>)txn).Transaction;
			}
		}
	}

	/// <summary>
	/// Event Args derived type Txn
	/// </summary>
	public class ClrEventArgsTxn<T> : ClrEventArgs where T : Txn, new()
	{
        ///<summary>Txn payload</summary>
		public T Txn;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="txn">The transaction from which to extract information.</param>
		public ClrEventArgsTxn(ClrTransaction txn)
			: base(txn)
		{
			// Txn stays null when the transaction's payload is of another type, so handlers must
			// check it.
			if (txn is ClrTransaction<T>)
			{
				Txn = ((ClrTransaction<T>)txn).Transaction;
			}
		}
	}

	/// <summary>
	/// Event Args type ClrTransaction
	/// </summary>
	public class EventArgsClrTxn : EventArgs
	{
        ///<summary>The ClrTransaction</summary>
		public ClrTransaction Txn;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="txn">The ClrTransaction.</param>
		public EventArgsClrTxn(ClrTransaction txn)
		{
			Txn = txn; 
		}
	}
}

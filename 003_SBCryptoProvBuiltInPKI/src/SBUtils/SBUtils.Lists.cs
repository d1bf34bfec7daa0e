using System;

namespace SBUtils
{
	/// <summary>
	/// An object list that owns its items: disposing the list disposes the items still in it.
	/// Extract takes an item out without disposing it.
	/// </summary>
	public class TSBDisposableObjectList : TSBObjectList, IDisposable
	{
		public TSBDisposableObjectList()
		{
		}

		public void Dispose()
		{
			for (int I = Count - 1; I >= 0; I--)
			{
				object Item = this[I];
				RemoveAt(I);
				if (Item is IDisposable Disposable)
				{
					Disposable.Dispose();
				}
			}
		}
	}
}

/*
 * A generic vertex buffer that lets callers add or clear vertices and open a disposable scope.
 */
using System;

namespace ObnoTec.Controls
{
	public interface IVertexBuffer<T> : IDisposable
	{
		void Add(T vertex);

		void Clear();

		IDisposable Open();
	}
}

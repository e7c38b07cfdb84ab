using System;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// The kind of a document kept on the server, by which updated documents are grouped.
	/// </summary>
	public enum DocumentType
	{
	}
}

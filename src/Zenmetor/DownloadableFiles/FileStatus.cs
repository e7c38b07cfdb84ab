/*
 * Remote file check outcome; NoConnection is 0, so an unset status reads as no connection.
 */
namespace Zenmetor.DownloadableFiles;

public enum FileStatus
{
	NoConnection,
	NotAvailable,
	Available
}

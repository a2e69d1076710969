/*
 * Part of the Connect storage item model that ConnectStorageConverter reads and writes: a storage
 * item is a File or a Folder, told apart by its "type".
 */
namespace Connect.Core.API {
	/// <summary>
	/// A storage item: a file or a folder
	/// </summary>
	public interface IConnectStorage {
		string Id { get; set; }
		string Name { get; set; }
		ObjectType Type { get; set; }
	}
}

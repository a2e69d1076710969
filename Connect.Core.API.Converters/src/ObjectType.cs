/*
 * Part of the Connect storage item model that ConnectStorageConverter reads and writes: a storage
 * item is a File or a Folder, told apart by its "type".
 */
namespace Connect.Core.API {
	/// <summary>
	/// Kind of a storage item, written as its name in the "type" property
	/// </summary>
	public enum ObjectType {
		FILE,
		FOLDER
	}
}

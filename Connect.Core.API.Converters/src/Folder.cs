/*
 * Part of the Connect storage item model that ConnectStorageConverter reads and writes: a storage
 * item is a File or a Folder, told apart by its "type".
 */
namespace Connect.Core.API {
	/// <summary>
	/// A folder in storage
	/// </summary>
	public class Folder : IConnectStorage {
		public string Id { get; set; }
		public string Name { get; set; }
		public ObjectType Type { get; set; } = ObjectType.FOLDER;
	}
}

// Stand-in for NetTopologySuite.CoordinateSystems (not served): the coordinate reference system
// interface that the Connect DTOs carry as a property; none of its members is called.
namespace NetTopologySuite.CoordinateSystems {
	public interface ICRSObject {
	}
}

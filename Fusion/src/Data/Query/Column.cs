/*
 * Holds one column name for the query classes; the constructor rejects null, so Name is never
 * null.
 */
namespace Fusion.Data.Query {
    public class Column {
        readonly string name;

        public Column(string name) {
            if(name == null)
                throw new System.ArgumentNullException("name");

            this.name = name;
        }

        public string Name {
            get { return name; }
        }
    }
}

namespace Castle {
	/// <summary>
	/// Base of the objects a dtManager keeps by uid.
	/// </summary>
	public class dtManagedObject {
		protected dtManager manager;
		protected string uid;

		public dtManagedObject(dtManager manager, string uid) {
			this.manager = manager;
			this.uid = uid;
		}

		public dtManager Manager {
			get { return manager; }
		}

		public string getUID() {
			return uid;
		}

		public virtual string UID {
			get { return uid; }
			set { uid = value; }
		}
	}
}

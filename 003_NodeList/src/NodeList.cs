/*
 * Represents directory accounts or groups as selectable nodes, each identified by a SID. Each node
 * starts a background lookup over LDAP when constructed, which replaces its member text with the
 * names found in the directory. The node collection can be sorted in place by title and renders
 * its selected titles as one comma-separated string. It also delivers change notifications on the
 * dispatcher thread of each listening UI object.
 */
using System;
using System.DirectoryServices;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows.Threading;
namespace NodeList
{	
	
	public class User
	{
        public string Name;
        public string SID;

	}
	
	/// <summary>
	/// The event is redeclared here so that OnCollectionChanged below can walk its handler list
	/// itself.
	/// </summary>
	public class ObservableNodeList : ObservableCollection<Node> 
    { 
        public override event NotifyCollectionChangedEventHandler CollectionChanged; 
        
         
        public ObservableNodeList() 
        { 
        }

        /// <summary>
        /// Joins the titles of selected nodes with commas, in collection order, and trims the
        /// trailing separator. If nothing is selected, the result is an empty string.
        /// </summary>
        public override string ToString()
        {
            StringBuilder output = new StringBuilder();
            foreach (Node temp in Items)
            {
                if (temp.IsSelected == true)
                {
                    output.Append(temp.Title);
                    output.Append(',');
                }
            }
            return output.ToString().TrimEnd(new char[] { ',' });
        }

        public void Sort()
        {
            // Comparer<Node>.Default falls back to Node's IComparable implementation, so this
            // sorts by Title.
            this.Sort(Comparer<Node>.Default);
        }
        /// <summary>
        /// Stable insertion sort done through the indexer, so each shift raises a Replace
        /// notification. For example, [C,A,B] becomes [A,C,B] when i is 1, then [A,B,C] when i is
        /// 2.
        /// </summary>
        public void Sort(IComparer<Node> comparer)
        {
            for (int i = 1; i < Count; ++i)
            {
                Node current = this[i];
                int j;
                for (j = i; j > 0 && comparer.Compare(this[j - 1], current) > 0; --j)
                    this[j] = this[j - 1];
                this[j] = current;
            }
        }
        
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e) 
        {
            // BlockReentrancy marks the collection as busy while the handlers run.
            using (BlockReentrancy())
            {
                var eh = CollectionChanged;
                if (eh != null)
                {
                    var delegates = eh.GetInvocationList();
                    foreach (NotifyCollectionChangedEventHandler nh in delegates)
                    {

                        // A handler owned by a DispatcherObject on another thread is invoked
                        // synchronously through that object's dispatcher at DataBind priority. Any
                        // other handler is called directly on the raising thread.
                        DispatcherObject dispObj = nh.Target as DispatcherObject;
                        if (dispObj != null && !dispObj.CheckAccess())
                            dispObj.Dispatcher.Invoke(DispatcherPriority.DataBind, nh, this, e);

                        else
                            nh(this, e);
                    }
                }
            }
        } 
	}
	
	
	public class Node : IComparable
	{
        private User _user;
        private string _groupMembers;
        private BackgroundWorker _bw;
        private bool isSelected;

        public User user
        {

            get { return _user; }
        }
        public string GroupMembers { get { return _groupMembers; } }
        /// <summary>
        /// Sets GroupMembers to "Loading..." and starts the worker at once. Callers see the
        /// looked-up text only if they read GroupMembers after the worker has finished.
        /// </summary>
        public Node(string name, string sid)
        {
            _user = new User();

            _user.Name = name;

            _user.SID = sid;
            _groupMembers = "Loading...";

            _bw = new BackgroundWorker {WorkerReportsProgress = false, WorkerSupportsCancellation= false};
            
            
            _bw.DoWork += new DoWorkEventHandler(bw_DoWork );
            _bw.RunWorkerAsync();
        }
		
		public string Title
		{
			set
			{
				_user.Name = value;

			}
			get
			{
				return _user.Name;
			}
		}
		
		public string ID
		{
			set
			{
				_user.SID = value;
			}
	
			get
			{
				return _user.SID;
			}
		}

        public bool IsSelected { get { return isSelected; } set { isSelected = value; } }

        /// <summary>
        /// Orders nodes by culture-sensitive Title comparison. An argument that is not a Node
        /// throws InvalidCastException.
        /// </summary>
        public int CompareTo(object o)
        {
            Node item = (Node)o;
            return String.Compare(Title, item.Title);
        }
        /// <summary>
        /// Binds to the entry by SID and collects the CN of every distinguished name in its member
        /// attribute. An entry with no members contributes its own CN instead. The names are sorted
        /// and joined with newlines, so members Bob and Alice give "Alice", a newline, then "Bob".
        /// </summary>
        public string GetGroupMembers()
        {
            string Name = "";
            DirectoryEntry Grp = new DirectoryEntry(string.Format("LDAP://<SID={0}>",_user.SID));
            PropertyCollection Props = Grp.Properties;
            bool HasChildren = false;
            List<string> Members = new List<string>();
            foreach (object Prop in Props["member"])
            {
                HasChildren = true;
                DirectoryEntry dr = new DirectoryEntry("LDAP://" + Prop.ToString());


                foreach (object name in dr.Properties["CN"])
                {
                    Members.Add(name.ToString());
                }
                dr.Dispose();
            }
            if (HasChildren == false)
            {
                foreach (object name in Props["CN"])
                {
                    Members.Add(name.ToString());
                }
            }
            Grp.Dispose();
            Members.Sort();
            foreach (string Member in Members)
            {
                if (Name.Equals("") == false)
                {
                    Name += Environment.NewLine;
                }
                Name += Member;
            }
            return Name;
            
        }

        /// <summary>
        /// Same walk as GetGroupMembers, but it collects sAMAccountName values and joins them with
        /// commas, for example "alice,bob".
        /// </summary>
        public string GetGroupMemberLogins()
        {
            string Name = "";
            DirectoryEntry Grp = new DirectoryEntry(string.Format("LDAP://<SID={0}>",_user.SID));
            PropertyCollection Props = Grp.Properties;
            bool HasChildren = false;
            List<string> Members = new List<string>();
            foreach (object Prop in Props["member"])
            {
                HasChildren = true;
                DirectoryEntry dr = new DirectoryEntry("LDAP://" + Prop.ToString());

                foreach (object name in dr.Properties["sAMAccountName"])
                {
                    Members.Add(name.ToString());
                }
                dr.Dispose();
            }
            if (HasChildren == false)
            {
                foreach (object name in Props["sAMAccountName"])
                {
                    Members.Add(name.ToString());
                }
            }
            Grp.Dispose();
            Members.Sort();
            foreach (string Member in Members)
            {
                if (Name.Equals("") == false)
                {
                    Name += ",";
                }
                Name += Member;
            }
            return Name;
            
        }
		
		/// <summary>
		/// Runs on a thread-pool thread and publishes its result only by assigning the field.
		/// </summary>
		private void bw_DoWork(Object sender, DoWorkEventArgs e)
		{
			_groupMembers = GetGroupMembers();
		}

    }
	
    
}

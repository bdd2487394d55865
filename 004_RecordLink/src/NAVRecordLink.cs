using System.Collections.Generic;

namespace RecordLink
{
    public class NAVRecordLink
    {
        private string _from;
        private string _to;
        private string _date;
        private string _note;
        private string _page;
        private string _linkID;
        private string _URL;
        private string _parentLinkID;
        private string _rtfNote;
        public List<string> children;
        public string from { get { return _from; } set { _from = value; } }
        public string to { get { return _to; } set { _to = value; } }
        public string date { get { return _date; } set { _date = value; } }
        public string note { get { return _note; } set { _note = value; } }
        public string page { get { return _page; } set { _page = value; } }
        public string linkID { get { return _linkID; } set { _linkID = value; } }
        public string URL { get { return _URL; } set { _URL = value; } }
        public string parentLinkID { get { return _parentLinkID; } set { _parentLinkID = value; } }
        public string RTFNote { get { return _rtfNote; } set { _rtfNote = value; } }

        public NAVRecordLink(string from, string to, string date, string note, string page, string linkID, string URL, string pid, string rtfNote)
        {
            _from = from;
            _to = to;
            _date = date;
            _note = note;
            _page = page;
            _linkID = linkID;
            // The parameter URL shadows the property here, so these lines rewrite only the local
            // copy before it is stored in _URL. Only an address holding "runpage?" is rewritten to
            // the client's link; any other address, or null, is kept as it is.
            int runPageStart = URL == null ? -1 : URL.IndexOf("runpage?");
            if (runPageStart >= 0)
            {
                URL = "dynamicsnav://///" + URL.Substring(runPageStart);
                // Every space becomes '&', so a space inside a value would split it into a new
                // query parameter.
                URL = URL.Replace(' ', '&');
            }
            _URL = URL;
            _parentLinkID = pid;
            _rtfNote = rtfNote;
            children = new List<string>();
        }

        public void AddChild(string s)
        {
            // Contains is a linear scan, so each add costs O(n) and null is stored at most once.
            if (!children.Contains(s))
            { children.Add(s); }
        }
    }
}

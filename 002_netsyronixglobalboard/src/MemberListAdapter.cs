/*
 * Holds a board's members for the ManageMembers screen, loading them from a JSON array, counting
 * followers, sorting by name and writing the counts and empty-list state directly into the
 * activity's views. Rows picked for deletion are tracked by position, up to ten at a time;
 * DeleteMembers then removes members by email and updates the counts. RefreshMemberList reads the
 * cached member JSON from the local database. LoadMembers called with isLatest also saves the
 * follower count on the board record in the background. The context must be a ManageMembers,
 * because the cast gives null otherwise and every later use of context would fail.
 */
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using System.Threading.Tasks;
using SeldeMex;
using Windows.Data.Json;
using Microsoft.WindowsAzure.MobileServices;

namespace net.syronix.globalboard
{
    /// <summary>
    /// One row: the email identifies the member in UpdateMember and DeleteMembers, and IsFollowing
    /// defaults to false.
    /// </summary>
    public class MemberItem
    {
        public string Email;
        public string Name;
        public bool IsFollowing;

        public MemberItem()
        {
            IsFollowing = false;
        }
    }

    public class MemberListAdapter : BaseAdapter<MemberItem>
    {
        private List<MemberItem> memberList;
        private ManageMembers context;
        /// <summary>
        /// Row positions marked for deletion, which GetView draws with the selected background.
        /// </summary>
        public List<int> SelectedItemIndexes;
        private int FollowCount;
        /// <summary>
        /// A value of -1 means no limit, and the count is then shown without "/max".
        /// </summary>
        private int MaxAllowedMemberCount;
        private string BoardId;

        public MemberListAdapter(Activity context, string bId)
        {
            this.context = context as ManageMembers;
            BoardId = bId;
            memberList = new List<MemberItem>();
            SelectedItemIndexes = new List<int>();
        }

        /// <summary>
        /// Returns true only when the position is newly selected. Deselecting returns false, and so
        /// does trying to select an 11th row: with ten selected, that shows a toast and leaves the
        /// list unchanged.
        /// </summary>
        public bool AddRemoveMemberSelection(int position)
        {
            var indx = SelectedItemIndexes.IndexOf(position);
            if (indx == -1)
            {
                if (SelectedItemIndexes.Count < 10)
                    SelectedItemIndexes.Add(position);
                else
                {
                    Toast.MakeText(context, "Maximum 10 members can be deleted at a time.", ToastLength.Short).Show();
                    return false;
                }
                return true;
            }
            else
            {
                SelectedItemIndexes.RemoveAt(indx);
                return false;
            }
        }

        public void DeselectAllItems()
        {
            SelectedItemIndexes.Clear();
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override MemberItem this[int index]
        {
            get { return memberList[index]; }
        }

        public override int Count
        {
            get { return memberList.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Recycled cells are reused, so the name, email, follow icon, tag and background are
            // all set again below.
            View view = (convertView != null) ? convertView : context.LayoutInflater.Inflate(Resource.Layout.MemberListCell, null);

            TextView tvName = view.FindViewById<TextView>(Resource.Id.tvName);
            if (!string.IsNullOrEmpty(memberList[position].Name))
            {
                tvName.Text = memberList[position].Name;
                tvName.Visibility = ViewStates.Visible;
            }
            else
            {
                // Invisible rather than Gone, so rows without a name keep the same height and
                // layout.
                tvName.Visibility = ViewStates.Invisible;
            }

            view.FindViewById<TextView>(Resource.Id.tvEmail).Text = memberList[position].Email;

            var followImg = view.FindViewById<ImageView>(Resource.Id.imgFollow);
            if (memberList[position].IsFollowing)
            {
                followImg.Visibility = ViewStates.Visible;
            }
            else
            {
                followImg.Visibility = ViewStates.Invisible;
            }
            
            var btnMemberDelete = view.FindViewById<ImageButton>(Resource.Id.btnMemberDelete);
            // The delete button carries its row position as a string tag, and the activity, as the
            // click listener, reads it to find the row.
            btnMemberDelete.Tag = position.ToString();
            btnMemberDelete.SetOnClickListener(context);

            if (SelectedItemIndexes.IndexOf(position) > -1)
                view.FindViewById<LinearLayout>(Resource.Id.listCellLayout).SetBackgroundResource(Resource.Drawable.SelectedCellBG);
            else
                view.FindViewById<LinearLayout>(Resource.Id.listCellLayout).SetBackgroundResource(Resource.Drawable.example_picture);

            return view;
        }

        /// <summary>
        /// Replaces the whole list from JSON objects with keys "e" (email), "n" (name) and "f"
        /// (follow flag), recounts followers, then sorts, redraws and updates the activity's
        /// counters and empty-state views.
        /// </summary>
        public void LoadMembers(JsonArray ja, int maxAllowedMembers, bool isLatest=false)
        {
            memberList.Clear();
            MaxAllowedMemberCount = maxAllowedMembers;
            FollowCount = 0;
            var cnt = ja.Count;
            for (int i=0;i<cnt;i++)
            {
                var m = ja[i].AsObject();
                var item = new MemberItem();
                item.Email = m.Get("e").AsString();
                item.Name = m.Get("n").AsString();
                // Null names become empty so that the sort can call CompareTo on them.
                if (item.Name == null)
                    item.Name = "";
                // A missing follow flag leaves IsFollowing false, and that member is not counted.
                bool? isFollowing = m.Get("f").AsBool();
                if (isFollowing != null)
                {
                    item.IsFollowing = (bool)isFollowing;
                    if (item.IsFollowing)
                        FollowCount++;
                }
                memberList.Add(item);
            }
            SortMemberList();
            NotifyDataSetChanged();

            if (maxAllowedMembers > -1)
                context.TvCount.Text = memberList.Count + "/" + maxAllowedMembers;
            else
                context.TvCount.Text = memberList.Count.ToString();
            
            context.TvFollowCount.Text = FollowCount.ToString();
            context.rlInfo.Visibility = ViewStates.Visible;
            if (memberList.Count > 0)
            {
                context.iInfo.Visibility = ViewStates.Visible;
                context.lstView.Visibility = ViewStates.Visible;
                context.tvNoMember.Visibility = ViewStates.Gone;
            }
            else
            {
                context.iInfo.Visibility = ViewStates.Invisible;
                context.lstView.Visibility = ViewStates.Gone;
                context.tvNoMember.Visibility = ViewStates.Visible;
            }

            if (isLatest)
            {
                // Runs off the UI thread and saves the board only if it was found (ID not 0) and
                // its stored follower count text differs. For example, 3 followers against a
                // stored "2" saves "3".
                Task.Run(() =>
                {
                    var dal = new DAL(MainApp.INST.LoggedInUserId, MainApp.INST.DbLock);
                    var brd = dal.GetItem<Board>(BoardId);
                    if (brd.ID != 0 && FollowCount.ToString() != brd.SubscriberCountText)
                    {
                        brd.SubscriberCountText = FollowCount.ToString();
                        dal.SaveItem(brd);
                    }
                });
            }
        }

        /// <summary>
        /// Each email removes at most its first match, and emails not in the list are ignored.
        /// SelectedItemIndexes is not changed here.
        /// </summary>
        public void DeleteMembers(List<string> membersDeleted)
        {
            if (membersDeleted.Count > 0)
            {
                for (int i = 0; i < membersDeleted.Count; i++)
                {
                    for (int j = 0; j < memberList.Count; j++)
                    {
                        if (memberList[j].Email == membersDeleted[i])
                        {
                            // The follower count is kept consistent by subtracting removed
                            // followers instead of recounting.
                            if (memberList[j].IsFollowing)
                                FollowCount--;

                            memberList.RemoveAt(j);
                            break;
                        }
                    }
                }
                NotifyDataSetChanged();

                if (MaxAllowedMemberCount > -1)
                    context.TvCount.Text = memberList.Count + "/" + MaxAllowedMemberCount;
                else
                    context.TvCount.Text = memberList.Count.ToString();

                context.TvFollowCount.Text = FollowCount.ToString();
                // Only the empty state is switched here; rlInfo keeps the visibility it had.
                if (memberList.Count == 0)
                {
                    context.iInfo.Visibility = ViewStates.Invisible;
                    context.lstView.Visibility = ViewStates.Gone;
                    context.tvNoMember.Visibility = ViewStates.Visible;
                }
            }
        }

        /// <summary>
        /// Renames the first member with this email, then sorts again because the new name can
        /// change the row's place.
        /// </summary>
        public void UpdateMember(string email, string name)
        {
            var cnt = memberList.Count;
            for (int i = 0; i < cnt; i++)
            {
                if (memberList[i].Email == email)
                {
                    memberList[i].Name = name;
                    break;
                }
            }

            SortMemberList();
            NotifyDataSetChanged();
        }

        public void RefreshMemberList()
        {
            JsonArray ja;
            // The cached member list is the single record with id 1, and it is used only when its
            // Key matches the board this screen shows.
            var localDbMbrs = new DAL(MainApp.INST.LoggedInUserId, MainApp.INST.DbLock).GetItem<BoardMembers>(1);
            int maxMemberCount = -1;
            if (localDbMbrs.ID != 0 && localDbMbrs.Key == context.boardId)
            {
                ja = JsonValue.Parse(localDbMbrs.Members).AsArray();
                maxMemberCount = localDbMbrs.MaxAllowedMemberCount;
            }
            else
            {
                ja = new JsonArray();
            }
            // isLatest is left false, so data read from the cache never writes the follower count
            // back.
            LoadMembers(ja, maxMemberCount);
        }

        private void SortMemberList()
        {
            // Members are compared by name when either has one, and by email only when both names
            // are empty. Because an empty name sorts before any other name, "" comes before "Bob".
            // string.CompareTo is culture-sensitive.
            memberList.Sort(delegate (MemberItem m1, MemberItem m2) {
                if (!string.IsNullOrEmpty(m1.Name) || !string.IsNullOrEmpty(m2.Name))
                    return m1.Name.CompareTo(m2.Name);
                else
                    return m1.Email.CompareTo(m2.Email);
            });
        }
    }
}

/*
 * Backs a ViewPager with a fragment list that callers change directly, and keeps an action bar's
 * selected navigation item in step with the page the user swipes to. AddFragment, RemoveFragment
 * and RemoveAllFragments change only the list and do not notify the pager.
 */
using System.Collections.Generic;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Fragment = Android.Support.V4.App.Fragment;

namespace net.syronix.globalboard
{
    public class AddMemberPageAdapter : FragmentStatePagerAdapter
    {
        List<Fragment> fragementList = new List<Fragment>();

        public AddMemberPageAdapter(Android.Support.V4.App.FragmentManager fm) : base(fm) { }

        public override int Count { get { return fragementList.Count; } }

        public override Fragment GetItem(int position)
        {
            // Assumes position is below Count, which is the range the pager asks for; a larger
            // index throws.
            return fragementList[position];
        }

        public void AddFragment(Fragment fragment)
        {
            fragementList.Add(fragment);
        }

        public void RemoveFragment(Fragment fragment)
        {
            fragementList.Remove(fragment);
        }

        public void RemoveAllFragments()
        {
            fragementList.Clear();
        }
    }

    public class AddMemberViewPageListenerForActionBar : ViewPager.SimpleOnPageChangeListener
    {
        readonly ActionBar actionBar;

        public AddMemberViewPageListenerForActionBar(ActionBar bar, Android.App.Activity act)
        {
            actionBar = bar;
        }

        public override void OnPageSelected(int position)
        {
            // The page index is used as the navigation item index, so tabs must be in the same
            // order as the fragments were added.
            actionBar.SetSelectedNavigationItem(position);
        }
    }
}

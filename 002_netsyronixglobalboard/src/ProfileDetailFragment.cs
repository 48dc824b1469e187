/*
 * Shows one profile section as up to three fixed rows, each with a title, value, hint and edit
 * button. The caller sets SectionTitle and Fields, and OnResume draws them through RefreshDetails.
 * Tapping an edit button opens EditProfileField with request code 12, passing the field's name,
 * value and caption under "f", "v" and "c". On an OK result, the host BoardProfile activity is
 * asked to apply the change; if it accepts, the matching field and its row text are updated.
 * Fields after the third are not shown.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Windows.Data.Json;
using SeldeMex;

namespace net.syronix.globalboard
{
    [Activity(Label = "ProfileDetailFragment")]
    public class ProfileDetailFragment : Android.Support.V4.App.Fragment
    {
        private Android.Views.View view;
        public string SectionTitle;

        /// <summary>
        /// Only the first three entries map to rows; the index in this list is the row number.
        /// </summary>
        public List<ProfileDetailField> Fields = new List<ProfileDetailField>();

        private TextView tvSectionTitle;
        private LinearLayout llDetail1, llDetail2, llDetail3;
        private TextView tvTitle1, tvTitle2, tvTitle3;
        private ImageView imgEdit1, imgEdit2, imgEdit3;
        private TextView tvDetail1, tvDetail2, tvDetail3;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            view = inflater.Inflate(Resource.Layout.board_profile_detail_fragment, container, false);

            tvSectionTitle = view.FindViewById<TextView>(Resource.Id.tvSectionTitle);
            llDetail1 = view.FindViewById<LinearLayout>(Resource.Id.llDetail1);
            llDetail2 = view.FindViewById<LinearLayout>(Resource.Id.llDetail2);
            llDetail3 = view.FindViewById<LinearLayout>(Resource.Id.llDetail3);

            imgEdit1 = llDetail1.FindViewById<ImageView>(Resource.Id.imgEdit);
            imgEdit1.Click += (object s, EventArgs e) =>
            {
                // The count is checked at click time, so a row with no field behind it does
                // nothing.
                if (Fields.Count > 0)
                {
                    Intent intent = new Intent(Activity, typeof(EditProfileField));
                    intent.PutExtra("f", Fields[0].Name);//name
                    intent.PutExtra("v", Fields[0].Value);
                    intent.PutExtra("c", Fields[0].EditCaption);
                    // Started from the fragment, so the result arrives in this fragment's
                    // OnActivityResult.
                    StartActivityForResult(intent, 12);
                }
            };
            imgEdit2 = llDetail2.FindViewById<ImageView>(Resource.Id.imgEdit);
            imgEdit2.Click += (object s, EventArgs e) =>
            {
                if (Fields.Count > 1)
                {
                    Intent intent = new Intent(Activity, typeof(EditProfileField));
                    intent.PutExtra("f", Fields[1].Name);//name
                    intent.PutExtra("v", Fields[1].Value);
                    intent.PutExtra("c", Fields[1].EditCaption);
                    StartActivityForResult(intent, 12);
                }
            };
            imgEdit3 = llDetail3.FindViewById<ImageView>(Resource.Id.imgEdit);
            imgEdit3.Click += (object s, EventArgs e) =>
            {
                if (Fields.Count > 2)
                {
                    Intent intent = new Intent(Activity, typeof(EditProfileField));
                    intent.PutExtra("f", Fields[2].Name);//name
                    intent.PutExtra("v", Fields[2].Value);
                    intent.PutExtra("c", Fields[2].EditCaption);
                    StartActivityForResult(intent, 12);
                }
            };

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            RefreshDetails();
        }

        /// <summary>
        /// All three rows are made visible first, then rows beyond Fields.Count are hidden. With no
        /// fields, all three stay visible with whatever they showed before.
        /// </summary>
        public void RefreshDetails()
        {
            tvSectionTitle.Text = SectionTitle;
            llDetail1.Visibility = ViewStates.Visible;
            llDetail2.Visibility = ViewStates.Visible;
            llDetail3.Visibility = ViewStates.Visible;
            for (int i=0;i<Fields.Count;i++)
            {
                switch (i)
                {
                    case 0:
                        // The title and detail views are looked up here rather than in
                        // OnCreateView, so tvDetail1 to tvDetail3 are null until this has run for
                        // that row.
                        tvTitle1 = llDetail1.FindViewById<TextView>(Resource.Id.tvTitle);
                        tvTitle1.Text = Fields[i].DisplayTitle;
                        tvDetail1 = llDetail1.FindViewById<TextView>(Resource.Id.tvDetail);
                        tvDetail1.Text = Fields[i].Value;
                        tvDetail1.Hint = Fields[i].Hint;
                        // Invisible keeps the row's layout the same whether or not the field can
                        // be edited.
                        if (!Fields[i].IsEditable)
                            imgEdit1.Visibility = ViewStates.Invisible;
                        else
                            imgEdit1.Visibility = ViewStates.Visible;
                        break;
                    case 1:
                        tvTitle2 = llDetail2.FindViewById<TextView>(Resource.Id.tvTitle);
                        tvTitle2.Text = Fields[i].DisplayTitle;
                        tvDetail2 = llDetail2.FindViewById<TextView>(Resource.Id.tvDetail);
                        tvDetail2.Text = Fields[i].Value;
                        tvDetail2.Hint = Fields[i].Hint;
                        if (!Fields[i].IsEditable)
                            imgEdit2.Visibility = ViewStates.Invisible;
                        else
                            imgEdit2.Visibility = ViewStates.Visible;
                        break;
                    case 2:
                        tvTitle3 = llDetail3.FindViewById<TextView>(Resource.Id.tvTitle);
                        tvTitle3.Text = Fields[i].DisplayTitle;
                        tvDetail3 = llDetail3.FindViewById<TextView>(Resource.Id.tvDetail);
                        tvDetail3.Text = Fields[i].Value;
                        tvDetail3.Hint = Fields[i].Hint;
                        if (!Fields[i].IsEditable)
                            imgEdit3.Visibility = ViewStates.Invisible;
                        else
                            imgEdit3.Visibility = ViewStates.Visible;
                        break;
                }
            }
            if (Fields.Count == 1)
            {
                llDetail2.Visibility = ViewStates.Gone;
                llDetail3.Visibility = ViewStates.Gone;
            }
            else if (Fields.Count == 2)
            {
                llDetail3.Visibility = ViewStates.Gone;
            }
        }

        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // -1 is Android's RESULT_OK; a cancelled edit changes nothing.
            if (requestCode == 12 && resultCode == -1)
            {
                string key = data.GetStringExtra("f");
                string newResult = data.GetStringExtra("v");
                // The host activity must be a BoardProfile, because the null that the cast gives
                // otherwise would fail on the next line.
                var profile = Activity as BoardProfile;
                // The local value changes only when the host accepts the update and returns true.
                if (profile.OnFragmentFieldUpdated(key, newResult))
                {
                    for (int i=0;i<Fields.Count;i++)
                    {
                        // There is no break, so every field with this name is updated.
                        if (Fields[i].Name == key)
                        {
                            Fields[i].Value = newResult;
                            switch (i)
                            {
                                case 0:
                                    // Depends on RefreshDetails having set tvDetail1 to tvDetail3,
                                    // which OnResume does before any edit can be started.
                                    tvDetail1.Text = newResult;
                                    break;
                                case 1:
                                    tvDetail2.Text = newResult;
                                    break;
                                case 2:
                                    tvDetail3.Text = newResult;
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does not redraw; the rows keep their old text until RefreshDetails runs again.
        /// </summary>
        public void RemoveAllFields()
        {
            Fields.Clear();
        }
    }

    /// <summary>
    /// One row's data: Name is the key sent to the editor and matched on its result, and
    /// DisplayTitle is the visible label.
    /// </summary>
    public class ProfileDetailField
    {
        public string Name;
        public string DisplayTitle;
        public string Value;
        public bool IsEditable;
        public string EditCaption;
        public string Hint;
    }
}

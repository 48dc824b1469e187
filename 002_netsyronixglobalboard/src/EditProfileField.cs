/*
 * Edits one profile field in a dialog-styled screen. The heading comes from the "c" extra, the
 * starting text from "v" and the field code from "f". The field code chooses the keyboard type and
 * whether the input wraps to several lines. Submit or the keyboard's Done returns the trimmed text
 * and the same field code as an Ok result, while the other button returns Canceled.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;

namespace net.syronix.globalboard
{
    [Activity(Label = "EditProfileField", Theme = "@style/Theme.CustomDialog")]
    public class EditProfileField : AppCompatActivity
    {
        private EditText value;

        protected override void OnCreate(Bundle savedInstanceState)
		{
            base.OnCreate(savedInstanceState);
            this.SetContentView(Resource.Layout.edit_profile_field);
            FindViewById<TextView>(Resource.Id.edit_profile_field_heading).Text = this.Intent.GetStringExtra("c");
            value = FindViewById<EditText>(Resource.Id.edit_profile_field_value);
            value.Text = this.Intent.GetStringExtra("v");
            this.Window.SetSoftInputMode(SoftInput.StateVisible);
            // The keyboard's Done action submits just like the submit button does.
            value.EditorAction += delegate(object sender, TextView.EditorActionEventArgs e)
                {
                    if (e.ActionId == Android.Views.InputMethods.ImeAction.Done)
                    {
                        OnInputSubmitted();
                    }
                };
            // Only the listed codes change the input type. Any other code keeps the type set by
            // the layout.
            switch (this.Intent.GetStringExtra("f"))
            {
                case "dn":
                    value.InputType = Android.Text.InputTypes.TextFlagCapWords | Android.Text.InputTypes.TextVariationShortMessage;
                    break;
                case "t":
                    value.InputType = Android.Text.InputTypes.TextFlagCapSentences;
                    value.SetSingleLine(false);
                    break;
                case "d":
                    value.InputType = Android.Text.InputTypes.TextFlagCapSentences;
                    value.SetSingleLine(false);
                    break;
                case "mb":
                    value.InputType = Android.Text.InputTypes.TextFlagCapWords | Android.Text.InputTypes.TextVariationPersonName;
                    break;
                case "on":
                    value.InputType = Android.Text.InputTypes.TextFlagCapWords | Android.Text.InputTypes.TextVariationPersonName;
                    value.SetSingleLine(false);
                    break;
                case "cns":
                    value.InputType = Android.Text.InputTypes.ClassPhone;
                    value.SetSingleLine(false);
                    break;
                case "adr":
                    value.SetSingleLine(false);
                    value.InputType = Android.Text.InputTypes.TextFlagCapSentences | Android.Text.InputTypes.TextVariationPostalAddress;
                    break;
                case "w":
                    value.InputType = Android.Text.InputTypes.TextVariationUri;
                    break;
                case "e":
                    value.InputType = Android.Text.InputTypes.TextVariationEmailAddress;
                    break;
            }
            // The Canceled result carries an intent aimed at BoardProfile but no extras.
            FindViewById<Button>(Resource.Id.notag_button).Click += delegate (object b, EventArgs c)
            {
                Intent intent = new Intent(this, typeof(BoardProfile));
                this.SetResult(Result.Canceled, intent);
                this.Finish();
            };
            FindViewById<Button>(Resource.Id.submit_button).Click += delegate (object b, EventArgs c)
            {
                OnInputSubmitted();
            };
            value.RequestFocus();
        }

        /// <summary>
        /// Only the "dn" code is validated. An invalid name shows a toast and leaves the screen
        /// open, and any other field accepts any text, including empty text.
        /// </summary>
        private void OnInputSubmitted()
		{
            string text = value.Text.Trim();
            string code = this.Intent.GetStringExtra("f");
            if (code == "dn")
            {
                if(!SeldeMex.Global.IsDisplayNameValid(text))
                {
                    Android.Widget.Toast.MakeText(this, this.Resources.GetString(Resource.String.err_invalid_dn), ToastLength.Long).Show();
                    return;
                }
            }
            Intent intent = new Intent();
            // The field code is echoed back so the caller knows which field the value belongs to.
            intent.PutExtra("f", this.Intent.GetStringExtra("f"));
            intent.PutExtra("v", text);
            this.SetResult(Result.Ok, intent);
            this.Finish();
        }

        /// <summary>
        /// The session check runs on every resume, so an expired session logs out even from this
        /// small editor.
        /// </summary>
        protected override void OnResume()
		{
            base.OnResume();
            Global.LogoutIfSessionIsExpired(this);
		}
	}
}

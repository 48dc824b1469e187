// Replacement of Xamarin.Auth: accounts kept per service in one JSON file of the device's data folder.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Android.Content;

namespace Xamarin.Auth
{
	public class Account
	{
		public Account()
		{
		}

		public Account(string username)
		{
			Username = username;
		}

		public string Username { get; set; }
		public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();
	}

	/// <summary>
	/// The file holds [{ "Service", "Username", "Properties" }]; saving an account replaces the one
	/// with the same username and service.
	/// </summary>
	public class AccountStore
	{
		static readonly object sync = new object();
		readonly string file;

		sealed class Entry
		{
			public string Service { get; set; }
			public string Username { get; set; }
			public Dictionary<string, string> Properties { get; set; }
		}

		AccountStore(string file)
		{
			this.file = file;
		}

		public static AccountStore Create(Context context)
		{
			return new AccountStore(Path.Combine(context.FilesDir.AbsolutePath, "Xamarin.Auth.Accounts.json"));
		}

		List<Entry> Read()
		{
			return File.Exists(file) ? JsonSerializer.Deserialize<List<Entry>>(File.ReadAllText(file)) : new List<Entry>();
		}

		void Write(List<Entry> entries)
		{
			File.WriteAllText(file, JsonSerializer.Serialize(entries));
		}

		public IEnumerable<Account> FindAccountsForService(string serviceId)
		{
			lock (sync)
			{
				return Read().Where(e => e.Service == serviceId).Select(e =>
				{
					var account = new Account(e.Username);
					foreach (var property in e.Properties)
					{
						account.Properties[property.Key] = property.Value;
					}
					return account;
				}).ToList();
			}
		}

		public void Save(Account account, string serviceId)
		{
			lock (sync)
			{
				List<Entry> entries = Read();
				var entry = new Entry { Service = serviceId, Username = account.Username, Properties = new Dictionary<string, string>(account.Properties) };
				int index = entries.FindIndex(e => e.Service == serviceId && e.Username == account.Username);
				if (index < 0)
				{
					entries.Add(entry);
				}
				else
				{
					entries[index] = entry;
				}
				Write(entries);
			}
		}

		public void Delete(Account account, string serviceId)
		{
			lock (sync)
			{
				List<Entry> entries = Read();
				entries.RemoveAll(e => e.Service == serviceId && e.Username == account.Username);
				Write(entries);
			}
		}
	}
}

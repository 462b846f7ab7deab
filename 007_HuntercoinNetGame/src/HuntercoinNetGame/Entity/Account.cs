/*
 * Builds an account from one JSON property, using the property name as the name and its value text
 * as a float amount. Any parse failure returns null instead of throwing.
 */
using Newtonsoft.Json.Linq;
using System;

namespace HuntercoinNetGame.Entity
{
	public class Account
	{
		public Account() { }

		public string name { get; set; }
		public float amount { get; set; }

		static public Account Parse(JProperty data)
		{
			try{
				Account account = new Account();

				account.name = data.Name;
				account.amount = Single.Parse(data.Value.ToString());

				return account;
			}catch(Exception){
				return null;
			}
		}

		public override string ToString()
		{
			return string.Format("Account name: {0}, amount: {1}", name, amount);
		}
	}
}

/*
 * Loads the wallet's addresses and transactions from MainGame.DaemonHost into public lists. Each
 * load call returns an error text through an out parameter, and any non-null error is raised as
 * the WalletError event instead of being thrown. MyTransactions stays null until LoadTransaction
 * first runs.
 */
namespace HuntercoinNetGame.Entity
{
    using System;
    using System.Collections.Generic;

    public class Wallet
    {
        public System.Collections.Generic.List<Address> MyAddresses;
        public System.Collections.Generic.List<Transaction> MyTransactions;

        public event EventHandler<WalletErrorEventArgs> WalletError;

        public Wallet(MainGame screenManager)
        {
            this._screenManager = screenManager;
            this.MyAddresses = new System.Collections.Generic.List<Address>();
        }

        public void LoadMyAddresses()
        {
            string error;
            this.MyAddresses = this._screenManager.DaemonHost.ListAddresses(out error);
            // The list is assigned before this check, so after an error MyAddresses holds whatever
            // ListAddresses returned along with it.
            if (error != null)
            {
                this.OnWalletError(error);
            }
        }

        public void LoadTransaction()
        {
            string error;
            // Requests transactions with 2000 (0x7d0) as the second argument; the same error
            // handling as LoadMyAddresses follows.
            this.MyTransactions = this._screenManager.DaemonHost.ListTransactions(out error, 0x7d0);
            if (error != null)
            {
                this.OnWalletError(error);
            }
        }

        protected virtual void OnWalletError(string error)
        {
            // With no subscribers the error is dropped.
            if (this.WalletError != null)
            {
                this.WalletError(this, new WalletErrorEventArgs(error));
            }
        }

        private MainGame _screenManager;

        public sealed class WalletErrorEventArgs : EventArgs
        {
            /// <summary>
            /// The message can be replaced after construction through SetErrorMessage, and
            /// GetErrorMessage reads the current one.
            /// </summary>
            private string _error;

            public WalletErrorEventArgs(string error)
            {
                this.SetErrorMessage(error);
            }

            public string GetErrorMessage()
            {
                return this._error;
            }

            public void SetErrorMessage(string error)
            {
                this._error = error;
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using HuntercoinNetGame.Entity;
using Microsoft.Xna.Framework;
using Mithril.Core.EventAggregator;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SubscriptionPlan = HuntercoinNetGame.Entity.SubscriptionPlans.SubscriptionPlan;

/// <summary>
/// The account session over the account web API at the settings' ApiAddress: user check and
/// sign-in, news, subscription plans, payment requests, the paid subscription and error reports.
/// While signed in it checks the server every half minute on a pool task; the answers are applied,
/// and the events published, in Update.
/// </summary>
public sealed class PlayerSession : GameComponent
{
    private static readonly TimeSpan CheckInterval = TimeSpan.FromSeconds(30);
    private static readonly JsonSerializer Reader = JsonSerializer.Create(new JsonSerializerSettings { Converters = { new UnixMillisDateTimeConverter() } });

    private readonly MainGame game;
    private readonly IPublishers publishers = EventAggregator.Default;
    private ApiClient api;
    private string userName;
    private bool signedIn;
    private bool connected;
    private SubscriptionPlans plans = new SubscriptionPlans { Plans = new List<SubscriptionPlan>() };
    private PaidSubscription subscription;
    private List<News> news = new List<News>();
    private Task<Action> check;
    private TimeSpan sinceCheck;

    public PlayerSession(MainGame game, ClientGameStatus status) : base(game)
    {
        this.game = game;
    }

    private ApiClient Api
    {
        get { return this.api ?? (this.api = new ApiClient(Convert.ToString(this.game.GameSettings.ApiAddress))); }
    }

    public void ValidateUser(out string error, string user)
    {
        try
        {
            error = this.Api.IsValidName(user) ? null : Strings.InvalidUserName;
        }
        catch (Exception ex)
        {
            error = ex.Message;
        }
    }

    /// <summary>
    /// Signs in; then loads the plans, the paid subscription and the news, and publishes
    /// ConnectSuccess.
    /// </summary>
    public void Login(string user, string password, out string error)
    {
        try
        {
            if (!this.Api.SignIn(user, password, true))
            {
                error = Strings.LoginRefused;
                return;
            }
        }
        catch (Exception ex)
        {
            error = ex.Message;
            return;
        }
        this.userName = user;
        this.signedIn = this.connected = true;
        this.GetSubscriptionPlans();
        this.subscription = this.LoadSubscription();
        this.RefreshNews(out _);
        error = null;
        this.publishers.Publish(new ConnectSuccess(this));
    }

    /// <summary>
    /// True while signed in.
    /// </summary>
    public bool IsSignedIn()
    {
        return this.signedIn;
    }

    /// <summary>
    /// True while the account server answers.
    /// </summary>
    public bool IsConnected()
    {
        return this.connected;
    }

    /// <summary>
    /// Loads the plans from the server; on failure the plans held so far stay.
    /// </summary>
    public SubscriptionPlans GetSubscriptionPlans()
    {
        try
        {
            JArray listing = this.Api.GetListing(this.userName);
            if (listing != null)
            {
                this.plans = new SubscriptionPlans { Plans = listing.ToObject<List<SubscriptionPlan>>() };
            }
        }
        catch (Exception ex)
        {
            MainGame.Log.Error("Subscription plans not loaded", ex);
        }
        return this.plans;
    }

    public SubscriptionPlans qu()
    {
        return this.plans;
    }

    /// <summary>
    /// Asks the server for a payment of the plan and returns the payment text it answers. Whether a
    /// subscription is paid is only ever read from the server (qw).
    /// </summary>
    public string RequestPayment(SubscriptionPlan plan, out string error)
    {
        if (plan == null)
        {
            error = Strings.UnknownPlan;
            return null;
        }
        try
        {
            error = null;
            return this.Api.FormatDuration(this.userName, plan.fee, plan.address, plan.id.ToString(CultureInfo.InvariantCulture), plan.days.ToString(CultureInfo.InvariantCulture));
        }
        catch (Exception ex)
        {
            error = ex.Message;
            return null;
        }
    }

    /// <summary>
    /// The paid subscription as the server last reported it; null when there is none.
    /// </summary>
    public PaidSubscription qw()
    {
        return this.subscription;
    }

    private PaidSubscription LoadSubscription()
    {
        try
        {
            JObject details = this.Api.GetDetails(this.userName);
            return details == null ? null : details.ToObject<PaidSubscription>(Reader);
        }
        catch (Exception ex)
        {
            MainGame.Log.Error("Subscription not read", ex);
            return null;
        }
    }

    /// <summary>
    /// Loads the news for GetNews().
    /// </summary>
    public bool RefreshNews(out string error)
    {
        try
        {
            this.news = this.LoadNews();
            error = null;
        }
        catch (Exception ex)
        {
            error = ex.Message;
        }
        return error == null;
    }

    public IEnumerable<News> GetNews()
    {
        return this.news;
    }

    private List<News> LoadNews()
    {
        JArray entries = this.Api.GetRecentEntries();
        return entries == null ? new List<News>() : entries.ToObject<List<News>>(Reader);
    }

    /// <summary>
    /// Sends an error report on a pool task. A failure is only logged, so reporting cannot cause
    /// another report.
    /// </summary>
    public void SendException(string origin, string message, Exception exception)
    {
        Task.Factory.StartNew(() =>
        {
            try
            {
                this.Api.SendErrorReport(this.userName, origin, message, JObject.FromObject(exception));
            }
            catch (Exception ex)
            {
                MainGame.Log.Debug("Error report not sent: " + ex.Message);
            }
        });
    }

    public override void Update(GameTime gameTime)
    {
        base.Update(gameTime);
        if (this.check != null && this.check.IsCompleted)
        {
            try
            {
                this.check.Result();
            }
            catch (Exception ex)
            {
                MainGame.Log.Error("Account check failed", ex);
            }
            this.check = null;
        }
        this.sinceCheck += gameTime.ElapsedGameTime;
        if (this.signedIn && this.check == null && this.sinceCheck >= CheckInterval)
        {
            this.sinceCheck = TimeSpan.Zero;
            this.check = Task.Factory.StartNew<Action>(this.Check);
        }
    }

    /// <summary>
    /// Asks whether the server answers, whether the session stands, and for the paid subscription
    /// and the news. The returned action publishes AccountServerLostEvent when the server stops answering,
    /// AccountServerRestoredEvent (players online, user name) when it answers again, SessionEndedEvent when the
    /// session has ended, and a NewsEvent with the title of each news entry not seen before.
    /// </summary>
    private Action Check()
    {
        bool answers;
        try
        {
            answers = this.Api.IsConnected();
        }
        catch (Exception)
        {
            answers = false;
        }
        if (!answers)
        {
            return () =>
            {
                if (this.connected)
                {
                    this.connected = false;
                    this.publishers.Publish(new AccountServerLostEvent(this));
                }
            };
        }
        bool session = this.Api.GetSession(this.userName) != null;
        int online = this.connected ? 0 : this.Api.GetOnlinePlayers()?.Count ?? 0;
        PaidSubscription paid = this.LoadSubscription();
        List<News> fresh = this.LoadNews();
        return () =>
        {
            this.subscription = paid;
            foreach (News entry in fresh.Where(n => !this.news.Any(o => o.id == n.id)))
            {
                this.publishers.Publish(new NewsEvent(this, entry.title));
            }
            this.news = fresh;
            if (!this.connected)
            {
                this.connected = true;
                this.publishers.Publish(new AccountServerRestoredEvent(this, online, this.userName));
            }
            if (!session)
            {
                this.signedIn = false;
                this.publishers.Publish(new SessionEndedEvent(this));
            }
        };
    }
}

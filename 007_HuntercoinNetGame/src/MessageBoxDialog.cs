/*
 * Shows a message in a Neoforce dialog. The width is fitted to the measured text, one of four skin
 * icons is shown, and the buttons are either Yes/No for questions or a single OK button for
 * everything else. Each button sets a ModalResult, which becomes the dialog's result. The closed
 * handler marks the window for disposal, so each instance is shown once.
 */
using System.Collections.Generic;
using TomShane.Neoforce.Controls;

public sealed class MessageBoxDialog : Dialog
{

    public Button OkButton;
    public Button NoButton;
    public Button YesButton;
    private Label messageLabel;
    private TomShane.Neoforce.Controls.ImageBox iconImage;

    public MessageBoxDialog(Manager manager, string message, DialogIcon icon)
        : base(manager)
    {
        // The width is the measured text width plus 48 for the icon and three 16-pixel margins.
        // For example, text 200 pixels wide gives a client width of 296.
        this.ClientWidth = (int)((List<SkinLayer>)Manager.Skin.Controls[StringTable.xd(-1916494080)].Layers)[0].Text.Font.Resource.MeasureString(message).X + 48 + 16 + 16 + 16;
        this.ClientHeight = 120;
        TopPanel.Visible = false;
        this.IconVisible = true;
        this.Resizable = false;
        this.Text = Manager.Game.Window.Title;
        this.Center();
        iconImage = new TomShane.Neoforce.Controls.ImageBox(Manager);
        iconImage.Init();
        // Any other icon value matches no case, so no image is set on the icon box.
        switch (icon)
        {
            case DialogIcon.Information:
                iconImage.Image = Manager.Skin.Images[StringTable.xd(-1916494060)].Resource;
                break;
            case DialogIcon.Warning:
                iconImage.Image = Manager.Skin.Images[StringTable.xd(-1916494045)].Resource;
                break;
            case DialogIcon.Error:
                iconImage.Image = Manager.Skin.Images[StringTable.xd(-1916493874)].Resource;
                break;
            case DialogIcon.Question:
                iconImage.Image = Manager.Skin.Images[StringTable.xd(-1916493857)].Resource;
                break;
        }
        iconImage.Left = 16;
        iconImage.Top = 16;
        iconImage.Width = 48;
        iconImage.Height = 48;
        iconImage.SizeMode = SizeMode.Stretched;
        messageLabel = new Label(Manager);
        messageLabel.Init();
        messageLabel.Left = 80;
        messageLabel.Top = 16;
        // The label runs from x=80, which is the 16 margin plus the 48 icon plus 16, to the right
        // edge of the client area.
        messageLabel.Width = this.ClientWidth - messageLabel.Left;
        messageLabel.Height = 48;
        messageLabel.Alignment = Alignment.TopLeft;
        messageLabel.Text = message;
        if (icon == DialogIcon.Question)
        {
            YesButton = new Button(Manager);
            YesButton.Init();
            // Yes ends 4 pixels left of the panel's center and No starts 4 pixels right of it,
            // leaving an 8-pixel gap between them.
            YesButton.Left = BottomPanel.ClientWidth / 2 - YesButton.Width - 4;
            YesButton.Top = 8;
            YesButton.Text = StringTable.xd(-1916493845);
            YesButton.ModalResult = ModalResult.Yes;
            BottomPanel.Add(YesButton);
            NoButton = new Button(Manager);
            NoButton.Init();
            NoButton.Left = BottomPanel.ClientWidth / 2 + 4;
            NoButton.Top = 8;
            NoButton.Text = StringTable.xd(-1916493827);
            NoButton.ModalResult = ModalResult.No;
            BottomPanel.Add(NoButton);
        }
        else
        {
            OkButton = new Button(Manager);
            OkButton.Init();
            OkButton.Width = 80;
            OkButton.Left = (BottomPanel.ClientWidth - OkButton.Width) / 2;
            OkButton.Anchor = Anchors.Left | Anchors.Right;
            OkButton.Top = 8;
            OkButton.Text = StringTable.xd(-1916514306);
            // Closing with OK reports ModalResult.Cancel, so callers see Cancel when the user only
            // acknowledges the message.
            OkButton.ModalResult = ModalResult.Cancel;
            BottomPanel.Add(OkButton);
        }
        this.Add(iconImage);
        this.Add(messageLabel);
        // In question dialogs OkButton is still null at this point, so DefaultControl is set to
        // null.
        this.DefaultControl = OkButton;
        this.Closed += new WindowClosedEventHandler((object sender, WindowClosedEventArgs e) =>
        {
            // Asks the manager to dispose the window once it closes.
            e.Dispose = true;
        });
    }

    public override void Init()
    {
        base.Init();
    }
}

using UnityEngine;

/// <summary>
/// A modal dialog with a header, a body and an OK button, plus a Cancel button when the data names
/// one. Enter and Esc click the button the data chooses for them.
/// </summary>
public sealed class GenericErrorDialogue : MonoBehaviour
{
    public UILabel headerLabel;
    public UILabel bodyLabel;
    public UILabel okButtonLabel;
    public UILabel cancelButtonLabel;
    public GameObject cancelButton;

    public bool isOpen { get; private set; }

    GenericErrorData _data;

    public void Open(GenericErrorData data)
    {
        _data = data;
        headerLabel.text = data.header;
        bodyLabel.text = data.body;
        okButtonLabel.text = data.okButtonText;

        bool hasCancel = !string.IsNullOrEmpty(data.cancelButtonText);
        cancelButton.SetActive(hasCancel);
        if (hasCancel)
            cancelButtonLabel.text = data.cancelButtonText;

        gameObject.SetActive(true);
        isOpen = true;
    }

    public void Close()
    {
        isOpen = false;
        gameObject.SetActive(false);
    }

    public void OnOkClicked()
    {
        if (_data.onOkClicked != null)
            _data.onOkClicked();
    }

    public void OnCancelClicked()
    {
        if (_data.onCancelClicked != null)
            _data.onCancelClicked();
    }

    void Update()
    {
        if (!isOpen)
            return;

        if (Input.GetKeyDown(KeyCode.Return))
            Press(_data.enterPressedBehaviour);
        else if (Input.GetKeyDown(KeyCode.Escape))
            Press(_data.escPressedBehaviour);
    }

    void Press(GenericErrorData.KeybindBehaviour behaviour)
    {
        switch (behaviour)
        {
            case GenericErrorData.KeybindBehaviour.ClickOK:
                OnOkClicked();
                break;
            case GenericErrorData.KeybindBehaviour.ClickCancel:
                OnCancelClicked();
                break;
        }
    }
}

/*
 * Forwards button click, press and release events either to delegates set in code or, as a named
 * message, to a chosen GameObject. The mode field picks the path for all three events. In delegate
 * mode each event calls its own delegate and trigger is ignored. In message mode every event goes
 * through sendMsg, which sends only for the event that matches trigger.
 */
using UnityEngine;

/// <summary>
/// 这是一个按钮事件转发器。
/// 只需要将脚本附加在任意你想要使用的按钮上就可以了。
/// 然后选择你想要的模式，填入信息就可以了。
/// </summary>
public class ButtonTransponder : MonoBehaviour
{
	/// <summary>
	/// 模式设置。
	/// </summary>
    public enum ButtonMode
    {
		/// <summary>
		/// 使用delegate委托。
		/// </summary>
        byDelegate,
		/// <summary>
		/// 使用消息事件。
		/// </summary>
        byMessage
    };
	
    /// <summary>
    /// Read on every event, so changing it at runtime switches the path from the next event on.
    /// </summary>
    public ButtonMode mode = ButtonMode.byDelegate;
	
	/// <summary>
	/// 事件类型。
	/// </summary>
    public enum ButtonAction
    {
        onClick,
        onPress,
        onRelease
    };
	
	/// <summary>
	/// 指定触发的事件类型。
	/// </summary>
    public ButtonAction trigger = ButtonAction.onClick;
	
	/// <summary>
	/// 消息接收者的物体对象。
	/// </summary>
    public GameObject msgReceiver;
	
	/// <summary>
	/// 消息处理的函数名。
	/// </summary>
    public string msgCall = string.Empty;
	
	/// <summary>
	/// 声明一个委托类型。
	/// </summary>
    public delegate void ButtonReceiver();
	
	/// <summary>
	/// 这里是按鈕的clickevent，可以绑定一个delegate。
	/// </summary>
    public ButtonReceiver onClickButton;
	
	/// <summary>
	/// 这里是按钮的触发事件，可以绑定一个delegate。
	/// </summary>
    public ButtonReceiver onPressButton;
	
	/// <summary>
	/// 这里是按钮的释放事件，可以绑定一个delegate。
	/// </summary>
    public ButtonReceiver onRelessButton;

    public void OnClick()
    {
        if (mode == ButtonMode.byDelegate)
        {
            // The null check lets a click with no listener do nothing instead of throwing.
            if (onClickButton != null)
            {
                onClickButton();
            }
        }
        else if (mode == ButtonMode.byMessage)
        {
            sendMsg(ButtonAction.onClick);
        }
    }

    /// <summary>
    /// isPressed true means the press began and false means it ended, and each maps to its own
    /// delegate or ButtonAction.
    /// </summary>
    public void OnPress(bool isPressed)
    {
        if (isPressed == false)
        {
            if (mode == ButtonMode.byDelegate)
            {
                if (onRelessButton != null)
                {
                    onRelessButton();
                }
            }
            else if (mode == ButtonMode.byMessage)
            {
                sendMsg(ButtonAction.onRelease);
            }
        }
        else
        {
            if (mode == ButtonMode.byDelegate)
            {
                if (onPressButton != null)
                {
                    onPressButton();
                }
            }
            else if (mode == ButtonMode.byMessage)
            {
                sendMsg(ButtonAction.onPress);
            }
        }
    }

    void sendMsg(ButtonAction action)
    {
        // All three must hold. With trigger onClick, a press or release reaches here and is
        // dropped, and an empty msgCall or a missing receiver sends nothing.
        if (trigger == action && msgReceiver != null && msgCall != string.Empty)
        {
            // The button itself is passed as the argument. RequireReceiver makes Unity log an
            // error when no script on the receiver has a method named msgCall.
            msgReceiver.SendMessage(msgCall, this, SendMessageOptions.RequireReceiver);
        }
    }
}

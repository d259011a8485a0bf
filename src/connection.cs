using System.Collections.Concurrent;
using UnityEngine;
using WebSocketSharp;

/// <summary>
/// Holds one socket and a small state machine: mode picks all lamps or one device, device and
/// activeLight pick which one, and each incoming quoted command is applied to that target.
/// </summary>
public class connection : MonoBehaviour
{
    WebSocket ws;

    // interactable objects
    Light pointLightRight;
    Light pointLightLeft;
    Light directionalLight;
    GameObject blinds;

    //boolean
    private bool messageReceived = false;

    // intensity for every light that was on
    float lastpointLightRight = 3.0f;
    /// <summary>
    /// Remembered intensities are restored by TURN_ON in ONE_DEVICE mode; ALL_DEVICES TURN_ON uses
    /// a fixed 3 instead.
    /// </summary>
    float lastpointLightLeft = 3.0f;

    // messages
    private string message = "";
    private readonly ConcurrentQueue<string> messages = new ConcurrentQueue<string>();

    // light that is selected to be handled individually
    string activeLight;

    // mode in which the app is ( ALL_DEVICES / ONE_DEVICE)
    string mode;

    //device that needs to be handled
    string device;

    // Start is called before the first frame update
    void Start()
    {
        // The lookups rely on these exact scene object names; a renamed object makes Find return
        // null and GetComponent throw here.
        pointLightRight = GameObject.Find("Point light desna").GetComponent<Light>();
        pointLightLeft = GameObject.Find("Point light leva").GetComponent<Light>();
        directionalLight = GameObject.Find("Directional Light").GetComponent<Light>();
        blinds = GameObject.Find("Blinds");

        // Starting state: all lamps driven together, with the left lamp preselected for when
        // ONE_DEVICE is entered.
        device = "LIGHTS";
        mode = "ALL_DEVICES";
        activeLight = "LEFT";

        // The handler is attached after Connect returns, so anything delivered in between is not
        // seen.
        ws = new WebSocket("ws://localhost:3000");
        ws.Connect();
        Debug.Log("Connection start");

        // The handler runs on the websocket-sharp thread, so it only stores the text and raises a
        // flag; scene objects are changed later in Update on the main thread.
        ws.OnMessage += (sender, e) =>
        {
            Debug.Log(e.Data);
            if (message.GetType() == typeof(string))
            {
                // Every message is queued, so several that arrive before the next frame are all
                // handled, in order.
                messages.Enqueue(e.Data);
                messageReceived = true;
            }
        };
    }

    // Update is called once per frame
    void Update()
    {
        if (ws == null)
        {
            return;
        }

        // if a new message was received handle the message accordingly
        if (messageReceived)
        {
            // The flag is cleared before the queue is emptied, so a message that arrives meanwhile
            // is handled now or in the next frame.
            messageReceived = false;
            while (messages.TryDequeue(out var next))
            {
                message = next;
                handleReceivedMessage();
            }
        }
    }

    // handling the received messages depending on the mode
    private void handleReceivedMessage()
    {
        // set to ALL_DEVICES
        if (mode.Equals("ALL_DEVICES"))
        {
            // light turn off
            if (message == "\"TURN_OFF\"")
            {
                Debug.Log("TURN OFF: " + message);
                pointLightRight.intensity = 0;
                pointLightLeft.intensity = 0;
            }

            // light turn on
            if (message == "\"TURN_ON\"")
            {
                Debug.Log("TURN ON: " + message);
                // Both lamps are reset to 3 and white when either of them is fully off.
                if (pointLightRight.intensity == 0 || pointLightLeft.intensity == 0)
                {
                    // if the light is off turn it on at intensity 3
                    pointLightRight.intensity = 3;
                    pointLightLeft.intensity = 3;
                    pointLightRight.color = Color.white;
                    pointLightLeft.color = Color.white;
                }
            }

            // increase light intensity
            if (message == "\"INCREASE\"" && pointLightRight.intensity <= 6)
            {
                Debug.Log("INCREASE: " + message);
                pointLightRight.intensity += 0.2f;
                pointLightLeft.intensity += 0.2f;
                lastpointLightRight = pointLightRight.intensity;
                lastpointLightLeft = pointLightLeft.intensity;
            }

            // decrease light intensity
            if (message == "\"DECREASE\"" && pointLightRight.intensity >= 0)
            {
                Debug.Log("DECREASE: " + message);
                pointLightRight.intensity -= 0.2f;
                pointLightLeft.intensity -= 0.2f;
                lastpointLightRight = pointLightRight.intensity;
                lastpointLightLeft = pointLightLeft.intensity;
            }

            // change color
            if (message == "\"CHANGE_COLOR\"")
            {
                if (pointLightRight.color == Color.white)
                {
                    pointLightRight.color = Color.red;
                    pointLightLeft.color = Color.red;
                }
                else if (pointLightRight.color == Color.red)
                {
                    pointLightRight.color = Color.green;
                    pointLightLeft.color = Color.green;
                }
                else if (pointLightRight.color == Color.green)
                {
                    pointLightRight.color = Color.blue;
                    pointLightLeft.color = Color.blue;
                }
                else if (pointLightRight.color == Color.blue)
                {
                    pointLightRight.color = Color.magenta;
                    pointLightLeft.color = Color.magenta;
                }
                else if (pointLightRight.color == Color.magenta)
                {
                    pointLightRight.color = Color.yellow;
                    pointLightLeft.color = Color.yellow;
                }
                else
                {
                    pointLightRight.color = Color.white;
                    pointLightLeft.color = Color.white;
                }
            }
        }

        // set to ONE_DEVICE
        if(mode.Equals("ONE_DEVICE"))
        {
            // In ONE_DEVICE mode the LEFT and RIGHT commands step through left lamp, right lamp
            // and blinds in a ring, and each step reports the new device over the socket.
            if(activeLight.Equals("LEFT") && device.Equals("LIGHTS"))
            {
                // light turn off
                if (message == "\"TURN_OFF\"")
                {
                    pointLightLeft.intensity = 0;
                }

                // light turn on
                if (message == "\"TURN_ON\"" && pointLightLeft.intensity == 0)
                {
                    pointLightLeft.intensity = lastpointLightLeft;
                }

                // increase light intensity
                if (message == "\"INCREASE\"" && pointLightLeft.intensity <= 6)
                {
                    pointLightLeft.intensity += 0.2f;
                    lastpointLightLeft = pointLightLeft.intensity;
                }

                // decrease light intensity
                if (message == "\"DECREASE\"" && pointLightLeft.intensity >= 0)
                {
                    pointLightLeft.intensity -= 0.2f;
                    lastpointLightLeft = pointLightLeft.intensity;
                }

                // change color
                if (message == "\"CHANGE_COLOR\"")
                {
                    if (pointLightLeft.color == Color.white)
                    {
                        pointLightLeft.color = Color.red;
                    }
                    else if (pointLightLeft.color == Color.red)
                    {
                        pointLightLeft.color = Color.green;
                    }
                    else if (pointLightLeft.color == Color.green)
                    {
                        pointLightLeft.color = Color.blue;
                    }
                    else if (pointLightLeft.color == Color.blue)
                    {
                        pointLightLeft.color = Color.magenta;
                    }
                    else if (pointLightLeft.color == Color.magenta)
                    {
                        pointLightLeft.color = Color.yellow;
                    }
                    else
                    {
                        pointLightLeft.color = Color.white;
                    }
                }

                // change light position to LEFT
                if (message == "\"LEFT\"")
                {
                    // set device to blinds - next control
                    device = "BLINDS";
                    // A blank activeLight makes both lamp branches fail, so the blinds branch is
                    // taken on the next message.
                    activeLight = " ";
                    Debug.Log("Device:  BLINDS");
                    ws.Send("BLINDS");
                }

                // change light position to RIGHT
                if (message == "\"RIGHT\"")
                {
                    activeLight = "RIGHT";
                    Debug.Log("Device: " + activeLight + " LIGHT");
                    ws.Send("RIGHT LIGHT");
                }

                // set active light to LEFT
                if (message == "\"LEFT_LIGHT\"")
                {
                    mode = "ONE_DEVICE";
                    Debug.Log("Device:  LEFT LIGHT");
                }

                // set active light to RIGHT
                if (message == "\"RIGHT_LIGHT\"")
                {
                    activeLight = "RIGHT";
                    mode = "ONE_DEVICE";
                    Debug.Log("Device: " + activeLight + " LIGHT");
                }

                // set device to blinds
                if (message == "\"BLINDS\"")
                {
                    device = "BLINDS";
                    activeLight = " ";
                    mode = "ONE_DEVICE";
                    Debug.Log("Device:  BLINDS");
                }

                // set mode to ALL_DEVICES
                if (message == "\"ALL_LIGHTS\"")
                {
                    device = "LIGHTS";
                    mode = "ALL_DEVICES";
                    // Rewriting message makes the ALL_DEVICES block at the end of this method also
                    // run, resetting both colours to white.
                    message = "\"ALL_DEVICES\"";
                    Debug.Log("Device:  ALL LIGHTS");
                }
            }
            else if (activeLight.Equals("RIGHT") && device.Equals("LIGHTS"))
            {
                // light turn off
                if (message == "\"TURN_OFF\"")
                {
                    pointLightRight.intensity = 0;
                }

                // light turn on
                if (message == "\"TURN_ON\"" && pointLightRight.intensity == 0)
                {
                    pointLightRight.intensity = lastpointLightRight;
                }

                // increase light intensity
                if (message == "\"INCREASE\"" && pointLightRight.intensity <= 6)
                {
                    pointLightRight.intensity += 0.2f;
                    lastpointLightRight = pointLightRight.intensity;
                }

                // decrease light intensity
                if (message == "\"DECREASE\"" && pointLightRight.intensity >= 0)
                {
                    pointLightRight.intensity -= 0.2f;
                    lastpointLightRight = pointLightRight.intensity;
                }

                // change color
                if (message == "\"CHANGE_COLOR\"")
                {
                    if (pointLightRight.color == Color.white)
                    {
                        pointLightRight.color = Color.red;
                    }
                    else if (pointLightRight.color == Color.red)
                    {
                        pointLightRight.color = Color.green;
                    }
                    else if (pointLightRight.color == Color.green)
                    {
                        pointLightRight.color = Color.blue;
                    }
                    else if (pointLightRight.color == Color.blue)
                    {
                        pointLightRight.color = Color.magenta;
                    }
                    else if (pointLightRight.color == Color.magenta)
                    {
                        pointLightRight.color = Color.yellow;
                    }
                    else
                    {
                        pointLightRight.color = Color.white;
                    }

                }

                // change light position to LEFT
                if (message == "\"LEFT\"")
                {
                    device = "LIGHTS";
                    activeLight = "LEFT";
                    Debug.Log("Device: " + activeLight + " LIGHT");
                    ws.Send("LEFT LIGHT");
                }

                // change light position to RIGHT
                if (message == "\"RIGHT\"")
                {
                    device = "BLINDS";
                    activeLight = " ";
                    Debug.Log("Device:  BLINDS");
                    ws.Send("BLINDS");
                }

                // set active light to LEFT
                if (message == "\"LEFT_LIGHT\"")
                {
                    activeLight = "LEFT";
                    mode = "ONE_DEVICE";
                    Debug.Log("Device:  LEFT LIGHT");
                }


                // set active light to RIGHT
                if (message == "\"RIGHT_LIGHT\"")
                {
                    activeLight = "RIGHT";
                    mode = "ONE_DEVICE";
                    Debug.Log("Device: " + activeLight + " LIGHT");
                }

                // set device to blinds
                if (message == "\"BLINDS\"")
                {
                    device = "BLINDS";
                    activeLight = " ";
                    mode = "ONE_DEVICE";
                    Debug.Log("Device:  BLINDS");
                }

                // set mode to ALL_DEVICES
                if (message == "\"ALL_LIGHTS\"")
                {
                    device = "LIGHTS";
                    mode = "ALL_DEVICES";
                    message = "\"ALL_DEVICES\"";
                    Debug.Log("Device:  ALL LIGHTS");
                }

            }
            else if (device.Equals("BLINDS"))
            {
                // blinds go UP
                if (message == "\"INCREASE\"" && blinds.transform.position.y < 35)
                {
                    // INCREASE raises the blinds in 0.2 steps and DECREASE lowers them; each guard
                    // is checked before the move, so the limit can be passed by one step.
                    blinds.transform.Translate(0, 0.2f, 0);
                }

                // blinds go DOWN
                if (message == "\"DECREASE\"" && blinds.transform.position.y > 19)
                {
                    blinds.transform.Translate(0, -0.2f, 0);
                }

                // change device to RIGHT LIGHT
                if (message == "\"LEFT\"")
                {
                    device = "LIGHTS";
                    activeLight = "RIGHT";
                    Debug.Log("Device: " + activeLight + " LIGHT");
                    ws.Send("RIGHT LIGHT");
                }

                // change device to LEFT LIGHT
                if (message == "\"RIGHT\"")
                {
                    device = "LIGHTS";
                    activeLight = "LEFT";
                    Debug.Log("Device: " + activeLight + " LIGHT");
                    ws.Send("LEFT LIGHT");
                }

                // set active light to LEFT
                if (message == "\"LEFT_LIGHT\"")
                {
                    activeLight = "LEFT";
                    device = "LIGHTS";
                    mode = "ONE_DEVICE";
                    Debug.Log("Device:  LEFT LIGHT");
                }


                // set active light to RIGHT
                if (message == "\"RIGHT_LIGHT\"")
                {
                    activeLight = "RIGHT";
                    device = "LIGHTS";
                    mode = "ONE_DEVICE";
                    Debug.Log("Device: " + activeLight + " LIGHT");
                }

                // set device to blinds
                if (message == "\"BLINDS\"")
                {
                    device = "BLINDS";
                    activeLight = " ";
                    mode = "ONE_DEVICE";
                    Debug.Log("Device:  BLINDS");
                }

                // set mode to ALL_DEVICES
                if (message == "\"ALL_LIGHTS\"")
                {
                    device = "LIGHTS";
                    mode = "ALL_DEVICES";
                    message = "\"ALL_DEVICES\"";
                    Debug.Log("Device:  ALL LIGHTS");
                }
            }
        }

        // set active light to LEFT
        if (message == "\"LEFT_LIGHT\"")
        {
            // These selection commands are checked again outside the mode blocks, so they take
            // effect from ALL_DEVICES mode too; in ONE_DEVICE mode they run a second time with the
            // same result.
            device = "LIGHTS";
            activeLight = "LEFT";
            mode = "ONE_DEVICE";
            Debug.Log("Device:  LEFT LIGHT");
        }

        // set active light to RIGHT
        if (message == "\"RIGHT_LIGHT\"")
        {
            device = "LIGHTS";
            activeLight = "RIGHT";
            mode = "ONE_DEVICE";
            Debug.Log("Device: " + activeLight + " LIGHT");
        }

        // set device to blinds
        if (message == "\"BLINDS\"")
        {
            device = "BLINDS";
            activeLight = " ";
            mode = "ONE_DEVICE";
            Debug.Log("Device:  BLINDS");
        }

        // set mode to ALL_DEVICES
        if (message == "\"ALL_LIGHTS\"")
        {
            device = "LIGHTS";
            mode = "ALL_DEVICES";
            // Rewriting message here also triggers the ALL_DEVICES block below in the same call.
            message = "\"ALL_DEVICES\"";
            Debug.Log("Device:  ALL LIGHTS");
        }

        // set mode to ALL_DEVICES
        if (message == "\"ALL_DEVICES\"")
        {
            mode = "ALL_DEVICES";
            // Switching to ALL_DEVICES makes both lamps white so the shared colour cycle starts in
            // step; intensities are left as they are.
            pointLightRight.color = Color.white;
            pointLightLeft.color = Color.white;
        }

        // set mode to ONE_DEVICE
        if (message == "\"ONE_DEVICE\"")
        {
            // Only the mode changes; the device and lamp chosen earlier stay selected, and the left
            // lamp is taken when the lights were chosen with no lamp (after the blinds).
            mode = "ONE_DEVICE";
            if (device.Equals("LIGHTS") && activeLight.Equals(" "))
            {
                activeLight = "LEFT";
            }
            
        }
    }
}

using System.Collections;

namespace DradaFen
{
    public delegate void AlertEvent(string status);
    public delegate void FBConnectCallback(Hashtable result);
    public delegate void RegisterKitCallback(Hashtable result);
    public delegate void RegistrationFormEvent();
}

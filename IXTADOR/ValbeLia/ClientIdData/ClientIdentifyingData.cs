/*
 * Records a client's Guid and sets AmtasMode when it equals the fixed AmtasClientId; AmtasMode is
 * a public field, so callers can change it afterwards.
 */
using System;

namespace ValbeLia.ClientIdData
{
  public class ClientIdentifyingData
  {
    public ClientIdentifyingData(Guid clientId)
    {
      ClientId = clientId;
      AmtasMode = clientId.Equals(AmtasClientId);
    }

    public Guid ClientId { get; private set; }
    public bool AmtasMode;    
    
    private static Guid AmtasClientId = new Guid("ABE24F56-CB6F-4874-8975-C374F4C8213C");
  } 
}

/*
 * Declares callback signatures for a finished request, errors, connecting, received data blocks
 * and the end of a batch of requests.
 */
using System;
using System.Collections.Generic;

namespace CalsaVo
{
    public delegate void AuftragReadyEventHandler(Auftrag A,out bool Abbruch); // out - Variable übergibt dieselbe Adresse
    public delegate void ErrorEventHandler(Exception Ex);
    public delegate void ConnectEventHandler();
    public delegate void DataBlockReceivedEventHandler(byte[] data);
    
    public delegate void DoAufträgeEndedEventHandler(List<Auftrag> As, Exception Ex, int AnzahlFertig, int AnzahlFailed);
}

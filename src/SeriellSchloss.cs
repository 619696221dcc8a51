/*
 * Reads waiter keys from serial key locks and reports them as events. Each slot in Globals.Schloss
 * gets its own SeriellSchloss with a background thread. That thread reloads the lock settings on
 * every pass, opens or reopens the COM port, and then polls it according to the configured
 * protocol. A new key raises HaveKel and each exchange raises PortMon; both run on the lock
 * thread, not the UI thread. InitArray stops every lock thread before wiring handlers and
 * restarting, and RequestStop pumps window messages until the thread has left its running and
 * waiting states.
 */
using System;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Kassa
{
  internal class SchankTimer : System.Timers.Timer
  {
    public SchankProt s;
  }

  public class HaveKelEventArgs : EventArgs
  {
    /// <summary>
    /// True when the six D bytes hold a Dallas key; false when nKel and strWert hold a key number
    /// and optional text.
    /// </summary>
    public Boolean bDallas;
    public int nKel;         // Schankschlüssel
    public Byte D0, D1, D2, D3, D4, D5; // Dallaskeynummer
    public String strWert;

    public HaveKelEventArgs(int _Kel, string _strWert="")
    {
      bDallas = false;
      nKel = _Kel;
      strWert = _strWert;
    }

    public HaveKelEventArgs(Byte _D0, Byte _D1, Byte _D2, Byte _D3, Byte _D4, Byte _D5)
    {
      bDallas = true;
      D0 = _D0;
      D1 = _D1;
      D2 = _D2;
      D3 = _D3;
      D4 = _D4;
      D5 = _D5;
    }
  }

  /// <summary>
  /// Serielles Schloss Klasse. Zuständig für das empfangen des Schlüssels vom Schloss via COM-Port
  /// </summary>
  public class SeriellSchloss
  {
    // Ereignis und Methode das bei Event (HaveKel) von Subscriber aufgerufen wird. 
    // HaveKel wird geworfen wenn ein Schankschlüssel an ein Schloss gehalten wird.
    public event EventHandler<HaveKelEventArgs> HaveKel;

    protected void HaveKelSchloss(int nKel, string strWert="")
    {
      if(HaveKel != null )
        HaveKel(this, new HaveKelEventArgs(nKel, strWert));
    }

    protected void HaveKelSchloss(Byte D0, Byte D1, Byte D2, Byte D3, Byte D4, Byte D5)
    {
      if (HaveKel != null)
        HaveKel(this, new HaveKelEventArgs(D0, D1, D2, D3, D4, D5));
    }

    public event EventHandler<PortMonEventArgs> PortMon;

    protected void PortMonAdd(PortMonitorTyp _typ, String _str)
    {
      if( PortMon != null )
      {
        PortMon(this, new PortMonEventArgs(_typ, 0, _str ));
      }
    }
    private int nSchloss;
    private Thread SeriellSchlossThread;
    /// <summary>
    /// Volatile so the lock thread sees a stop request made from the UI thread without delay.
    /// </summary>
    private volatile Boolean _shouldStop;
    /// <summary>
    /// Set after a failed open, so KassaLog records only the first failure in a row, while PortMon
    /// reports every one.
    /// </summary>
    private Boolean bComOpenError;
    
    // Initialisierungs-Methode, gibt dem Schloss EventHandler der im SeriellSchloss geworfen wird bekannt.
    public static void InitArray(EventHandler<HaveKelEventArgs> HaveKel, EventHandler<PortMonEventArgs> PortMon )
    {
      // Stops every existing thread first, even when the gastro check below then returns without
      // restarting anything.
      for (int i = 0; i < Globals.Schloss.Length; i++)
      {
        if (Globals.Schloss[i] != null)
        {
          // In diesem Fall nutzen wir RequestStop ohne Timeout.
          Globals.Schloss[i].RequestStop();
        }
      }
      
      if (!Globals.IsGastro()) 
        return;
        
      for (int i = 0; i < Globals.Schloss.Length; i++)
      {
        if (Globals.Schloss[i] == null)
          Globals.Schloss[i] = new SeriellSchloss(i);
      }

      // Only slot 0 gets handlers and a started thread; the other slots are created but stay idle.
      // Assigning the handlers replaces any that were subscribed before.
      for (int i = 0; i < 1; i++) 
      {
        StammSchloss stSchloss = Globals.StammDaten.getStammSchloss(i, false);
        if (stSchloss != null)
        {
          Globals.Schloss[i].HaveKel = HaveKel;
          Globals.Schloss[i].PortMon = PortMon;
          if (stSchloss.Enable && stSchloss.Exist)
            Globals.Schloss[i].StartThread();
        }
      }
    }

    public SeriellSchloss(int _Schloss)
    {
      nSchloss = _Schloss;
      // The thread is created here but not started; StartThread starts it.
      SeriellSchlossThread = new Thread(new ThreadStart(DoSchloss));
    }

    public void RequestStop()
    {
      _shouldStop = true;
      if (SeriellSchlossThread != null && SeriellSchlossThread.IsAlive)
      {
        // Starts as Running so the loop runs at least once. It ends once the thread reaches
        // another state, such as Stopped.
        ThreadState state = ThreadState.Running;
        while (state == ThreadState.Running || state == ThreadState.WaitSleepJoin)
        {
          // Keeps the UI thread handling messages while it waits for the lock thread to end.
          Application.DoEvents();
          state = SeriellSchlossThread.ThreadState;
          _shouldStop = true;
        }
      }
    }

    public void StartThread()
    {
      _shouldStop = false;
      // A thread that has finished cannot be started again, so a dead one is replaced by a new
      // one.
      if(SeriellSchlossThread == null || !SeriellSchlossThread.IsAlive)
        SeriellSchlossThread = new Thread(new ThreadStart(DoSchloss));
      if(SeriellSchlossThread.ThreadState == ThreadState.Unstarted)
        SeriellSchlossThread.Start();
    }

    /// <summary>
    ///  öffnet den Comport
    /// </summary>
    private SerialPort OpenComPort(StammSchloss Schloss)
    {
      SerialPort ComPort = null;
      try
      {
        // The port uses 8 data bits and two stop bits, with port name, baud and parity taken from
        // the settings.
        ComPort = new SerialPort(Schloss.ComPort, Schloss.Baud, Schloss.parity, 8, StopBits.Two);
        ComPort.Handshake = Handshake.None;
        ComPort.RtsEnable = true;
        ComPort.DtrEnable = true;
        ComPort.WriteBufferSize = 50;
        ComPort.WriteTimeout = 300;
        ComPort.ReadTimeout = 500;
        ComPort.Open();
        PortMonAdd(PortMonitorTyp.Schloss, string.Format("OpenComPort({0},{1},{2},8,2) ",Schloss.ComPort, Schloss.Baud, Schloss.parity));
      }
      catch (Exception err)
      {
        ComPort = Close(ComPort);
        PortMonAdd(PortMonitorTyp.Schloss, "Fehler: OpenComPort(" + Schloss.ComPort + "," + Schloss.Baud.ToString() + "," + Schloss.parity.ToString() + ",8,2) " + err.Message);
        if ( !bComOpenError )
          Globals.KassaLog.ErrorFormat("Serielles Schloss OpenComPort({1}): {0}", err.Message, Schloss.ComPort);
        bComOpenError = true;
        return null;
      }
      bComOpenError = false;
      return ComPort;
    }

    private int readW(SerialPort ComPort, ref string strMon)
    {
      int _nWert = 0;
      Byte inp = 0;

      // Expects a 'W' followed by three ASCII digits. Each digit becomes its value through inp &
      // 0xf, for example '4' (0x34) gives 4, so "W042" yields 0*100 + 4*10 + 2 = 42. A timeout, a
      // missing 'W' or a non-digit returns -1. Every byte received is appended to strMon.
      if (!ComWaitRead(ComPort, ref inp))
      {
        strMon += " timeout";
        return -1;
      }
      strMon += Encoding.UTF8.GetString(new Byte[] { inp });
      if (inp == (Byte)'W')
      {
        if (!ComWaitRead(ComPort, ref inp))
        {
          strMon += " timeout";
          return -1;
        }
        strMon += Encoding.UTF8.GetString(new Byte[] { inp });
        if (inp < '0' || inp > '9')
          return -1;
        _nWert = (inp & 0xf) * 100;
        if (!ComWaitRead(ComPort, ref inp))
        {
          strMon += " timeout";
          return -1;
        }
        strMon += Encoding.UTF8.GetString(new Byte[] { inp });
        if (inp < '0' || inp > '9')
          return -1;
        _nWert += (inp & 0xf) * 10;
        if (!ComWaitRead(ComPort, ref inp))
        {
          strMon += " timeout";
          return -1;
        }
        strMon += Encoding.UTF8.GetString(new Byte[] { inp });
        if (inp < '0' || inp > '9')
          return -1;
        _nWert += (inp & 0xf);
        return _nWert;
      }
      return -1;
    }

    private Boolean ComWaitRead(SerialPort ComPort, ref Byte inp)
    {
      // Polls at most 50 times with 10 ms pauses, giving about 500 ms, and gives up early when a
      // stop is requested.
      for (int i = 0; i < 50; i++)
      {
        if (ComPort.BytesToRead > 0)
        {
          inp = (Byte)ComPort.ReadByte();
          return true;
        }
        if (_shouldStop)
          break;
        Thread.Sleep(10);
      }
      return false;
    }

    private SerialPort Close(SerialPort ComPort)
    {
      // Always returns null, so callers can write ComPort = Close(ComPort) to drop their
      // reference. A port that is not open is neither closed nor disposed.
      if (ComPort == null)
        return null;
      if (!ComPort.IsOpen)
        return null;
      ComPort.Close();
      ComPort.Dispose();
      PortMonAdd(PortMonitorTyp.Schloss, "Close(" + ComPort.PortName + ")");
      return null;
    }

    /// <summary>
    /// Haupt-Logik für das Schloss. 
    /// </summary>
    private void DoSchloss()
    {
      SerialPort ComPort = null;
      StammSchloss Schloss = null;
      int nBaud = 0;
      Parity parity = Parity.Space;
      // Holds the last key reported; the same value read again is skipped until a different key
      // arrives in between.
      int prevKelNr = 0; // 0=kein Kelnr 
      Byte[] ByteArr = new Byte[100];
      Byte inp = 0;
      int nWert = 0;
      string monitorStr = "";
      string PWstr = "";

      while (!this._shouldStop)
      {
        // The settings are read again on every pass, so a change to the port, baud or parity
        // closes the port and reopens it with the new values.
        Schloss = Globals.StammDaten.getStammSchloss(nSchloss, false);
        if (Schloss == null)
        {
          ComPort = Close(ComPort);
          Thread.Sleep(1000);
          continue;
        }

        if (!Schloss.ENA || !Schloss.Exist)
        {
          ComPort = Close(ComPort);
          Thread.Sleep(1000);
          continue;
        }

        if (ComPort != null)
        {
          if (ComPort.PortName != Schloss.ComPort || nBaud != Schloss.Baud || parity != Schloss.parity)
            ComPort = Close(ComPort);
        }

        if (ComPort == null)
        {
          ComPort = OpenComPort(Schloss);
          // Baud and parity are stored even when the open fails. The next pass then skips the
          // change check and simply tries to open again after the 500 ms pause.
          nBaud = Schloss.Baud;
          parity = Schloss.parity;
          Thread.Sleep(500);
          if (ComPort == null)
            continue;
        }

        try
        {
          // -------------------------    normales Schloss
          if (Schloss.Protokoll == StammSchloss.Prot._0___)
          {
            // After a timeout nothing was read and the loop polls again. A digit is only
            // collected when inp holds a digit.
            if (!ComWaitRead(ComPort, ref inp))
              continue;
            // Digits collect in monitorStr. Any other byte ends the number, which is parsed and
            // reported unless it matches the previous key. A number too large for Int32 fails
            // TryParse and is dropped.
            if (inp >= '0' && inp <= '9')
            {
              monitorStr += ((Char)inp).ToString();
              PortMonAdd(PortMonitorTyp.Schloss, monitorStr);
            }
            else
            {
              if (!String.IsNullOrEmpty(monitorStr))
              {
                Int32 nV;
                bool bZahl = Int32.TryParse(monitorStr, out nV);
                monitorStr = "";
                if (bZahl)
                {
                  if (nV < 0)
                    continue;
                  if (nV == prevKelNr)
                    continue;
                  prevKelNr = nV;
                  HaveKelSchloss(nV);
                }
              }
            }
            // This pause follows every byte received, digit or not.
            Thread.Sleep(200);
          }
          else // -------------------------  WMF Schloss od. TBT-Tastenelektronik
          if (Schloss.Protokoll == StammSchloss.Prot.TBT || Schloss.Protokoll == StammSchloss.Prot.WMF)
          {
            monitorStr = "";
            if (Schloss.Protokoll == StammSchloss.Prot.WMF)
            {
              ComPort.Write(new Byte[] { 27 }, 0, 1);  // ESC --- bei WMF erforderlich
              monitorStr = "<ESC> -> ";
            }

            // With WMF the ESC byte sent above asks the lock for its key, while TBT is only read.
            // Both then expect the W-frame that readW decodes.
            Int32 nGuestNr = readW(ComPort, ref monitorStr);
            PortMonAdd(PortMonitorTyp.Schloss, monitorStr);

            if (nGuestNr < 0)
              continue;

            if (nGuestNr == prevKelNr)
              continue;

            prevKelNr = nGuestNr;
            HaveKelSchloss(nGuestNr); // Kellnernr
            Thread.Sleep(100);// Zeit für TBT - Tastenelektronik
          }
          else // --------------------------- normale Addimat 
          if (Schloss.Protokoll == StammSchloss.Prot.ADDIMAT)
          {
            //Addimat Protokoll
            //    byte 1 Startzeichen 0x02
            //    byte 2 Dp1
            //    byte 3 Dp2
            //    byte 4 Dp3
            //    byte 5 Dp4
            //    byte 6 Dp5
            //    byte 7 Dp6
            //    byte 8 ETX 
            //    byte 9 Checksum
            //    nChk = DP1 ^ DP2  ^ DP3  ^ DP4  ^ DP5  ^ DP6
            //

            //Immer Status Abfragen um Intervalle einhalten zukönnen.

            // '1' = Dallas abfordern, '9' = Kellnernummer abfordern
            monitorStr = Schloss.DALLAS ? "1 ->" : "9 ->";
            inp = 0;
            // Sends a request, then expects 0x02 followed by eight bytes in ByteArr: six data
            // bytes at 0 to 5, ETX at 6 and the checksum at 7.
            ComPort.Write(new Byte[] { (Byte)(Schloss.DALLAS ? '1' : '9') }, 0, 1);
            Boolean bWait = ComWaitRead(ComPort, ref inp);
            monitorStr += (bWait) ? " <" + inp.ToString("X2") + "> " : " " + "timeout";
            if (_shouldStop)
              break;
            if (!bWait)
            {
              PortMonAdd(PortMonitorTyp.Schloss, monitorStr);
              continue; // ganz neu anfangen
            }

            if (inp == 2)
            {
              // jetzt noch 8 Byte empfangen,
              nWert = 0;
              while (nWert < 8)
              {
                if (!ComWaitRead(ComPort, ref inp))
                {
                  monitorStr += " " + "timeout";
                  break;
                }
                ByteArr[nWert] = inp;
                // das ETX (0x03) im monitorStr hervorheben.
                if (nWert != (8 - 2))
                {
                  monitorStr += inp.ToString("X2");
                }
                else
                {
                  monitorStr += " <" + inp.ToString("X2") + "> ";
                }
                nWert++;
                if (_shouldStop)
                  break;
              }
              if (_shouldStop)
                break;

              if (nWert == 8 && ByteArr[(8 - 2)] == 0x03)
              {
                // checksumme berechnen, 
                Int32 n = ByteArr[0] ^ ByteArr[1] ^ ByteArr[2] ^ ByteArr[3] ^ ByteArr[4] ^ ByteArr[5];
                // For example, data 00 00 00 00 00 05 gives n = 5, and the checksum byte must also
                // be 05. The repeat check compares the checksum with prevKelNr, not the key
                // itself. In waiter mode only byte 5 is reported as the key number.
                if (n == ByteArr[(8 - 1)] && n != prevKelNr)
                {
                  prevKelNr = n;
                  if (Schloss.DALLAS)
                  {
                    HaveKelSchloss(ByteArr[0], ByteArr[1], ByteArr[2], ByteArr[3], ByteArr[4], ByteArr[5]);
                  }
                  else
                  {
                    HaveKelSchloss(ByteArr[5]);
                  }

                }
                if (n != ByteArr[(8 - 1)])
                {
                  monitorStr += "Prüfsumme: " + n.ToString("X2") + " ungleich " + ByteArr[(8 - 1)].ToString("X2");
                }
              }
            }
            if (_shouldStop)
              break;

            // Unread bytes are discarded so the next request starts with an empty input buffer.
            while (ComPort.BytesToRead > 0 && !_shouldStop)
            {
              ComPort.ReadByte();// restlichen Buffer Inhalt entfernen.
            }
            PortMonAdd(PortMonitorTyp.Schloss, monitorStr);
            Thread.Sleep(200);
          }
          else
          if (Schloss.Protokoll == StammSchloss.Prot.POSIFLEX)
          {
            if (!ComWaitRead(ComPort, ref inp))
            {
              if (_shouldStop)
                break;
              // A read timeout resets the byte count but keeps PWstr, so text continues to collect
              // until the next CR.
              nWert = 0;
              continue; // ohne neues Anfangen.
            }

            // Printable ASCII goes into PWstr, while other bytes appear in the monitor only as
            // hex.
            if (inp >= 32 && inp < 128)
            {
              monitorStr += Encoding.UTF8.GetString(new Byte[] { inp });
              PWstr += Encoding.UTF8.GetString(new Byte[] { inp });
            }
            else
            {
              monitorStr += " " + inp.ToString("X2") + " ";
            }

            if (inp == 13 || inp == 10 )
            {
              // An LF is only logged. A CR ends the entry and clears both strings.
              if ( inp == 10 )
                PortMonAdd(PortMonitorTyp.Schloss, "0x0A");
              else
              {
                // A leading and a trailing "out" are removed, ignoring case, before the password
                // lookup.
                if ( PWstr.StartsWith("out", StringComparison.InvariantCultureIgnoreCase))
                  PWstr = PWstr.Substring(3);
                if (PWstr.EndsWith("out", StringComparison.InvariantCultureIgnoreCase))
                  PWstr = PWstr.Substring(0, PWstr.Length-3);

                int nKellner = -1;
                // nWert counts the stored bytes other than CR and LF since the last reset, so the
                // password is looked up only when more than three were received. Otherwise
                // nKellner stays -1, which is still reported together with the text.
                if (nWert > 3)
                  nKellner = Globals.StammDaten.getKellnerFromPassword(PWstr, true, false);
                if (inp == 13)
                {
                  PortMonAdd(PortMonitorTyp.Schloss, "HaveKel:" + PWstr + " -> " + nKellner.ToString());
                  HaveKelSchloss(nKellner, PWstr);

                  Thread.Sleep(100);// Zeit für TBT - Tastenelektronik
                  nWert = 0;
                }

                monitorStr = "";
                PWstr = "";
              }

              continue;
            }

            ByteArr[nWert] = inp;
            nWert++;
            // Resets the count when all 100 bytes of ByteArr are used, so writes stay inside the
            // array.
            if (nWert >= ByteArr.Length)
            {
              PortMonAdd(PortMonitorTyp.Schloss, monitorStr);
              monitorStr = "";
              nWert = 0;
            }

          }
        }
        catch (Exception err)
        {
          PortMonAdd(PortMonitorTyp.Schloss, err.Message);
          Globals.KassaLog.write(log.level.INFO, "Serielles Schloss {0} Fehler: {1}\n{2}", nSchloss, err.Message, err.StackTrace);
          // Closing after any error makes the next pass reopen the port with the current settings.
          ComPort = Close(ComPort);
        }
      }
      // Runs once the stop flag ends the loop or a break leaves it, so the port is released when
      // the thread ends.
      ComPort = Close(ComPort);
    }
  }
}

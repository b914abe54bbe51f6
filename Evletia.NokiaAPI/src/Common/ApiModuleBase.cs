using System;
using Evletia.SerialComm.Framework;
using Evletia.SerialComm.Framework.Interfaces;

namespace Evletia.NokiaAPI.Common {
  /// <summary>
  /// Base for the feature modules; each module shares the caller's ISerialIO and opens it on
  /// construction, so several modules can sit on one connection.
  /// </summary>
  public abstract class ApiModuleBase {
    /// <summary>
    /// A reference to the ISerialIO instance used to communicate with the mobile phone via serial port. 
    /// </summary>
    protected ISerialIO iSerialIO;

    /// <summary>
    /// Initializes the <see cref="ApiModuleBase"/> with an <see cref="ISerialIO"/> object which is responsible 
    /// for communications with the serial port and opens the connection
    /// </summary>
    /// <param name="iSerialIO">The <see cref="ISerialIO"/> object that is responsible for communications with the serial port.</param>
    public ApiModuleBase(ISerialIO iSerialIO) {
      if(iSerialIO == null) throw new ArgumentNullException("iSerialIO", "iSerialIO cannot be null");
      this.iSerialIO = iSerialIO;

      // Open is called again for every module built on the same connection, so ISerialIO.Open is
      // expected to tolerate an already open port.
      iSerialIO.Open();
    }

    /// <summary>
    /// <see cref="ISerialIO.SendCommand"/>
    /// </summary>
    protected string SendCommand(string command) {
      return iSerialIO.SendCommand(command);
    }
    /// <summary>
    /// <see cref="ISerialIO.SendCommand"/>
    /// </summary>
    protected string SendCommand(string command, string[] endTokens) {
      // Uses the connection's own CommandTimeout, so callers that only change the end tokens keep
      // the configured wait.
      return iSerialIO.SendCommand(command, endTokens, iSerialIO.CommandTimeout);
    }
  }
}

namespace Evletia.SerialComm.IO
{
	using System;
	using System.IO;
	using System.Runtime.InteropServices;
	using System.Runtime.Remoting.Messaging;

	/// <summary>
	/// The stream <see cref="SerialIO"/> opens on a serial port: a port device opened through libc's
	/// open/read/write/close and set up with termios, so that it also works on a pseudo-terminal.
	/// </summary>
	public class SerialStream : Stream
	{
		private const int O_RDWR = 2;
		private const int O_NOCTTY = 0x100;
		private const int TCSANOW = 0;
		private const short POLLIN = 1;
		// Offsets into Linux's struct termios: c_cc starts after four flag words and c_line.
		private const int VTIME = 17 + 5;
		private const int VMIN = 17 + 6;

		[StructLayout(LayoutKind.Sequential)]
		private struct PollFd
		{
			public int fd;
			public short events;
			public short revents;
		}

		[DllImport("libc", SetLastError = true)] private static extern int open(string path, int flags);
		[DllImport("libc", SetLastError = true)] private static extern int close(int fd);
		[DllImport("libc", SetLastError = true)] private static extern IntPtr read(int fd, byte[] buffer, IntPtr count);
		[DllImport("libc", SetLastError = true)] private static extern IntPtr write(int fd, byte[] buffer, IntPtr count);
		[DllImport("libc", SetLastError = true)] private static extern int poll(ref PollFd fds, uint nfds, int timeout);
		[DllImport("libc", SetLastError = true)] private static extern int tcgetattr(int fd, [In, Out] byte[] termios);
		[DllImport("libc", SetLastError = true)] private static extern int tcsetattr(int fd, int optionalActions, byte[] termios);
		[DllImport("libc")] private static extern void cfmakeraw([In, Out] byte[] termios);
		[DllImport("libc")] private static extern int cfsetspeed([In, Out] byte[] termios, uint speed);

		private delegate int IOOperation(byte[] buffer, int offset, int count);

		private int fd = -1;
		private volatile bool closed = true;

		/// <summary>
		/// Opens the port device, for example "COM1" in the current folder or a device path.
		/// </summary>
		/// <param name="port">The port to open</param>
		public void Open(string port)
		{
			fd = open(port, O_RDWR | O_NOCTTY);
			if (fd < 0)
			{
				throw new IOException("Cannot open " + port + " (errno " + Marshal.GetLastWin32Error() + ")");
			}
			closed = false;
		}

		/// <summary>
		/// Sets the port to raw 8-bit data at the given baud rate.
		/// </summary>
		/// <param name="baudRate">The Baud Rate to communicate at</param>
		public void SetPortSettings(uint baudRate)
		{
			byte[] termios = GetAttributes();
			cfmakeraw(termios);
			if (cfsetspeed(termios, baudRate) != 0)
			{
				throw new IOException("Unsupported baud rate " + baudRate);
			}
			SetAttributes(termios);
		}

		/// <summary>
		/// Sets the timeouts in the order of Win32's COMMTIMEOUTS. termios can only apply the read
		/// interval, in tenths of a second: a read waits for its first byte, then returns once the
		/// line is quiet for that long. The total read and write timeouts are not applied.
		/// </summary>
		public void SetTimeouts(int readInterval, int readMultiplier, int readConstant, int writeMultiplier, int writeConstant)
		{
			byte[] termios = GetAttributes();
			termios[VMIN] = 1;
			termios[VTIME] = (byte)Math.Min(255, (readInterval + 99) / 100);
			SetAttributes(termios);
		}

		/// <summary>
		/// Gets a value indicating whether the port is closed, as it is before Open.
		/// </summary>
		public bool Closed
		{
			get { return closed; }
		}

		public override bool CanRead { get { return !closed; } }
		public override bool CanWrite { get { return !closed; } }
		public override bool CanSeek { get { return false; } }
		public override long Length { get { throw new NotSupportedException(); } }
		public override long Position
		{
			get { throw new NotSupportedException(); }
			set { throw new NotSupportedException(); }
		}
		public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
		public override void SetLength(long value) { throw new NotSupportedException(); }
		public override void Flush() {}

		/// <summary>
		/// Waits for data and reads what has arrived. Returns 0 when the port has gone away, and
		/// throws <see cref="ObjectDisposedException"/> once the stream is closed.
		/// </summary>
		public override int Read(byte[] buffer, int offset, int count)
		{
			PollFd pollFd = new PollFd();
			pollFd.fd = fd;
			pollFd.events = POLLIN;
			// Polls in short steps so that a Close from another thread ends a waiting read.
			while (!closed && poll(ref pollFd, 1, 100) == 0) {}

			byte[] data = new byte[count];
			int read = closed ? 0 : (int)SerialStream.read(fd, data, new IntPtr(count));
			if (closed)
			{
				throw new ObjectDisposedException("SerialStream");
			}
			if (read <= 0)
			{
				return 0;
			}
			Array.Copy(data, 0, buffer, offset, read);
			return read;
		}

		/// <summary>
		/// Writes all of the given bytes to the port.
		/// </summary>
		public override void Write(byte[] buffer, int offset, int count)
		{
			WriteAll(buffer, offset, count);
		}

		// Stream's own BeginRead and BeginWrite share one lock, so a pending read would hold up
		// every write: each operation runs on its own delegate call instead.
		public override IAsyncResult BeginRead(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
		{
			return new IOOperation(Read).BeginInvoke(buffer, offset, count, callback, state);
		}

		public override int EndRead(IAsyncResult asyncResult)
		{
			return ((IOOperation)((AsyncResult)asyncResult).AsyncDelegate).EndInvoke(asyncResult);
		}

		public override IAsyncResult BeginWrite(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
		{
			return new IOOperation(WriteAll).BeginInvoke(buffer, offset, count, callback, state);
		}

		public override void EndWrite(IAsyncResult asyncResult)
		{
			EndRead(asyncResult);
		}

		/// <summary>
		/// Closes the port; a read still waiting ends with <see cref="ObjectDisposedException"/>.
		/// </summary>
		public override void Close()
		{
			if (!closed)
			{
				closed = true;
				close(fd);
			}
			base.Close();
		}

		private int WriteAll(byte[] buffer, int offset, int count)
		{
			if (closed)
			{
				throw new ObjectDisposedException("SerialStream");
			}
			int written = 0;
			while (written < count)
			{
				byte[] rest = new byte[count - written];
				Array.Copy(buffer, offset + written, rest, 0, rest.Length);
				int n = (int)write(fd, rest, new IntPtr(rest.Length));
				if (n < 0)
				{
					throw new IOException("Write failed (errno " + Marshal.GetLastWin32Error() + ")");
				}
				written += n;
			}
			return written;
		}

		private byte[] GetAttributes()
		{
			// Larger than struct termios on any Linux libc.
			byte[] termios = new byte[256];
			if (tcgetattr(fd, termios) != 0)
			{
				throw new IOException("Not a serial port (errno " + Marshal.GetLastWin32Error() + ")");
			}
			return termios;
		}

		private void SetAttributes(byte[] termios)
		{
			if (tcsetattr(fd, TCSANOW, termios) != 0)
			{
				throw new IOException("Cannot set the port (errno " + Marshal.GetLastWin32Error() + ")");
			}
		}
	}
}

// Stand-in for Magnifrog's pond server (the game's server is not here): a plain Socket.IO relay that keeps
// who is in the pond and tells the other frogs what each one does. Listens on 127.0.0.1, port PORT (3000).
const http = require('http').createServer();
const io = require('socket.io')(http);

const players = {};

io.on('connection', (socket) => {
  const on = (event, handle) => socket.on(event, (data) => {
    console.log(socket.id, event, data === undefined ? '' : data);
    handle(data, players[socket.id]);
  });

  on('player-join', (data) => {
    const info = JSON.parse(data);
    players[socket.id] = { uid: socket.id, username: info.username, position: info.position };
    socket.emit('player-list', { list: Object.values(players).filter((p) => p.uid !== socket.id) });
    socket.broadcast.emit('new-player', players[socket.id]);
  });

  on('update-player-position', (position, player) => {
    if (!player) return;
    player.position = position;
    socket.broadcast.emit('broadcast-move', player);
  });

  on('player-message', (message, player) => {
    if (player) socket.broadcast.emit('new-chat-message', { uid: player.uid, message, position: player.position, username: player.username });
  });

  on('tongue-lick', () => socket.broadcast.emit('broadcast-lick', { uid: socket.id, lick: true }));

  const leave = (data, player) => {
    if (!player) return;
    delete players[socket.id];
    socket.broadcast.emit('remove-online-player', player);
  };
  on('player-disconnect', leave);
  on('disconnect', leave);
});

http.listen(process.env.PORT || 3000, '127.0.0.1', () => console.log('pond server on port', http.address().port));

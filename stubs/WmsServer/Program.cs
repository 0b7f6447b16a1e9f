WmsServer.Create(args).Run();
